/*
 * Wraps a touch interaction object in a GUIPiece: setting EnableTouch shows the piece and turns
 * that object on or off to match the flag.
 */
using UnityEngine;

public class GUIPiece_DebugCamera : GUIPiece
{
	#region UI variables (Inspector)

	public float blendDuration = 1.5f;
	public float overrideInitialZoom = -20.0f;
	
	public GUITouchInteraction touchInteraction;

	#endregion



	#region Accessors

	public bool EnableTouch
	{
		get { return m_enableTouch; }
		set
		{
			// Show returns at once when the piece is already showing, so toggling the flag
			// repeatedly doesn't restart its transitions.
			Show();
			
			m_enableTouch = value;
			touchInteraction.gameObject.SetActive(value);
		}
	}

	#endregion



	#region Public methods

	public void	Reset()
	{
	}

	#endregion



	#region Member variables

	private bool m_enableTouch;
	private bool m_enableTouchPressReleased;
	private bool m_enableOverridePressReleased;
	
	private float m_mainCameraOverrideTimer;

	#endregion

	#region MonoBehaviour methods

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	private void Update()
	{
	}
	#endregion
}
