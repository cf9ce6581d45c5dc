using UnityEngine;

public class GUIWorldScreenObject : MonoBehaviour
{
	public GUIScreen screen;
	public UIPanel panel;
	
	private GUIScreen subscribedScreen;
	
	void Start()
	{
		// Subscribes to the screen found by type, not to the assigned reference, then matches the
		// collider and alpha to its current open state.
		GUIScreen s = GUIScreen.Find(screen.GetType());
		subscribedScreen = s;
		s.Opening += OnScreenOpening;
		s.Closing += OnScreenClosing;
		GetComponent<Collider>().enabled = s.IsOpen;
		
		if (panel)
		{
			panel.alpha = s.IsOpen ? 1.0f : 0.0f;
		}
	}
	
	void OnDestroy()
	{
		if (subscribedScreen != null)
		{
			subscribedScreen.Opening -= OnScreenOpening;
			subscribedScreen.Closing -= OnScreenClosing;
			subscribedScreen = null;
		}
	}
	
	void OnScreenOpening(GUIScreen screen)
	{
		GetComponent<Collider>().enabled = true;
		
		if (panel)
		{
			// Kills any running fade so a quick open and close cannot leave two tweens fighting
			// over alpha.
			Go.killAllTweensWithTarget(panel);
			Go.to(panel, 0.5f, new GoTweenConfig()
				.floatProp("alpha", 1.0f)
				.setEaseType(GoEaseType.QuadOut));
		}
	}
	
	void OnScreenClosing(GUIScreen screen)
	{
		GetComponent<Collider>().enabled = false;
		
		if (panel)
		{
			Go.killAllTweensWithTarget(panel);
			Go.to(panel, 0.5f, new GoTweenConfig()
				.floatProp("alpha", 0.0f)
				.setEaseType(GoEaseType.QuadOut));
		}
	}
}
