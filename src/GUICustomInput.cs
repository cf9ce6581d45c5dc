using UnityEngine;
using InControl;

/// <summary>
/// Provide GUI-friendly input states.
/// </summary>
public class GUICustomInput : MonoBehaviour
{
	private static Vector2 m_direction;

	public static Vector2 Direction
	{
		get { return m_direction; }
	}
	
	public static bool IsJumpPressed
	{
		get
		{
			// Any touch on the screen counts as a jump press, before the controller is checked.
			if (Input.touchCount > 0)
			{
				return true;
			}
			else
			{
				InputDevice activeDevice = InputManager.ActiveDevice;
				if (activeDevice != InputDevice.Null && activeDevice.Action1.IsPressed)
				{
					return true;
				}
			}
			
			return false;
		}
	}

	private void Awake()
	{
		UICamera.onCustomInput = OnCustomInput;
		m_direction = Vector2.zero;
	}

	private void Start()
	{
		UICamera cam = GUIScreenManager.Instance.uiCamera;
	}

	/// <summary>
	/// Key repeat from a held direction is passed on, so the target can tell held scrolling apart
	/// from a single step.
	/// </summary>
	private static void CheckButtonNavigationDirection(IGUINavigatable target, OneAxisInputControl control, KeyCode keyCode, GUINavigationDir navigationDir)
	{
		if (control.WasPressed || control.WasRepeated || Input.GetKeyDown(keyCode))
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			target.Navigate(navigationDir, control.WasRepeated);
		}
	}

	private static void OnCustomInput()
	{
		// Both cancel keys are cleared each frame so that Escape and back input go only through
		// the OnBack call below, not through the UI camera as well.
		UICamera.current.cancelKey1 = UICamera.current.cancelKey0 = KeyCode.None;

		InputDevice activeDevice = InputManager.ActiveDevice;
		if (activeDevice != InputDevice.Null)
		{
			m_direction.x = activeDevice.Direction.X;
			m_direction.y = activeDevice.Direction.Y;

			// The stick only registers as pressed past three quarters of its travel, which keeps
			// slight drift from stepping the menu selection.
			activeDevice.LeftStick.StateThreshold = 0.75f;
		}
		else
		{
			m_direction.x = Input.GetAxis("Horizontal");
			m_direction.y = Input.GetAxis("Vertical");
		}

		// The active device is read here even when it equals InputDevice.Null, so this relies on
		// the null device reporting no presses.
		if (activeDevice.Action2.WasPressed || activeDevice.Command.WasPressed || Input.GetKeyDown(KeyCode.Escape))
		{
			GUIScreenManager.Instance.OnBack();
		}

		GameObject target = UICamera.selectedObject;
		// When nothing is selected, input goes to the fall-through object, and with neither
		// present the frame is ignored.
		if (!(bool)target)
		{
			target = UICamera.fallThrough;
		}

		if (!(bool)target)
		{
			return;
		}

		// Confirm is sent as an OnPress message, so any component on the target with that handler
		// reacts as if it had been clicked.
		if (activeDevice.Action1.WasPressed || Input.GetKeyDown(KeyCode.Return))
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			target.SendMessage("OnPress", true);
		}
		else if (activeDevice.Action1.WasReleased || Input.GetKeyUp(KeyCode.Return))
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			target.SendMessage("OnPress", false);
		}

		IGUINavigatable navigateTarget = target.GetComponent<IGUINavigatable>();
		if (navigateTarget == null)
		{
			return;
		}
		
		// Each of the four directions is checked separately, so two directions pressed in the same
		// frame both navigate.
		CheckButtonNavigationDirection(navigateTarget, activeDevice.Direction.Up, KeyCode.UpArrow, GUINavigationDir.Up);
		CheckButtonNavigationDirection(navigateTarget, activeDevice.Direction.Down, KeyCode.DownArrow, GUINavigationDir.Down);
		CheckButtonNavigationDirection(navigateTarget, activeDevice.Direction.Left, KeyCode.LeftArrow, GUINavigationDir.Left);
		CheckButtonNavigationDirection(navigateTarget, activeDevice.Direction.Right, KeyCode.RightArrow, GUINavigationDir.Right);
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)
	{
	}
}
