public class GUIButton_SFXToggle : GUIButton
{
	public UnityEngine.GameObject activeSprite;
	public UnityEngine.GameObject inactiveSprite;
	
	private void UpdateToggleThemeState()
	{
		// Shows sound effects as off when no SoundManager exists.
		bool toggleState = SoundManager.Instance != null ? SoundManager.Instance.SFXEnabled : false;
		
		activeSprite.SetActive(toggleState);
		inactiveSprite.SetActive(!toggleState);
	}
	
	public override void DoClick()
	{
		// Unlike the refresh, this assumes SoundManager.Instance exists.
		SoundManager.Instance.SFXEnabled = !SoundManager.Instance.SFXEnabled;
		UpdateToggleThemeState ();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Resyncs the sprites on every enable, since the setting may have changed elsewhere.
		UpdateToggleThemeState();
	}
}
