// Stand-in for NGUI (the UI toolkit): the UI event system. Keeps the control scheme and the
// selected object, and sends NGUI's messages (OnPress, OnClick, OnDrag, OnSelect) to objects the
// host presses through Press and Drag, as NGUI does for a touch.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on a camera that renders UI. The first enabled one handles events and calls onCustomInput
/// every frame.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller
	}

	/// <summary>
	/// State of one touch (or the mouse) while it is down.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
	}

	public delegate void OnCustomInput();

	/// <summary>
	/// Called every frame, for input the game handles itself.
	/// </summary>
	public static OnCustomInput onCustomInput;

	/// <summary>
	/// Receives the events of presses that hit nothing.
	/// </summary>
	public static GameObject fallThrough;

	public static ControlScheme currentScheme = ControlScheme.Touch;

	/// <summary>
	/// The camera handling the current event.
	/// </summary>
	public static UICamera current;

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	public bool useController = true;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;

	private static readonly List<UICamera> s_list = new List<UICamera>();
	private static GameObject s_selectedObject;

	private Camera m_camera;

	public Camera cachedCamera
	{
		get
		{
			if (m_camera == null)
			{
				m_camera = GetComponent<Camera>();
			}
			return m_camera;
		}
	}

	/// <summary>
	/// The camera of the event-handling UICamera.
	/// </summary>
	public static Camera mainCamera
	{
		get { return s_list.Count > 0 ? s_list[0].cachedCamera : null; }
	}

	/// <summary>
	/// The object keyboard and controller input goes to. Changing it sends OnSelect(false) to the
	/// old object and OnSelect(true) to the new one.
	/// </summary>
	public static GameObject selectedObject
	{
		get { return s_selectedObject; }
		set
		{
			if (s_selectedObject == value)
			{
				return;
			}
			GameObject old = s_selectedObject;
			s_selectedObject = value;
			if (old)
			{
				old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			if (value)
			{
				value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// The UICamera whose camera draws the layer.
	/// </summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		foreach (UICamera cam in s_list)
		{
			Camera c = cam.cachedCamera;
			if (c != null && (c.cullingMask & (1 << layer)) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	//---------------------------------------------------------------------------------------------
	// Host entry points

	/// <summary>
	/// A tap on go (or on fallThrough when go is null): OnPress(true), selection with OnSelect,
	/// OnPress(false), then OnClick.
	/// </summary>
	public static void Press(GameObject go)
	{
		GameObject target = BeginTouch(go);
		EndTouch(target, true);
	}

	/// <summary>
	/// A drag on go by delta screen pixels: OnPress(true), OnDrag(delta), OnPress(false); no click.
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		GameObject target = BeginTouch(go);
		if (target)
		{
			currentTouch.delta = delta;
			currentTouch.totalDelta += delta;
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
		EndTouch(target, false);
	}

	private static GameObject BeginTouch(GameObject go)
	{
		GameObject target = go ? go : fallThrough;
		currentScheme = ControlScheme.Touch;
		current = s_list.Count > 0 ? s_list[0] : null;
		currentTouch = new MouseOrTouch();
		currentTouch.pressed = target;
		if (target)
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			selectedObject = target;
		}
		return target;
	}

	private static void EndTouch(GameObject target, bool click)
	{
		if (target)
		{
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (click)
			{
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
		currentTouch.pressed = null;
	}

	//---------------------------------------------------------------------------------------------
	// Lifecycle

	private void OnEnable()
	{
		s_list.Add(this);
	}

	private void OnDisable()
	{
		s_list.Remove(this);
	}

	private void Update()
	{
		// Cameras destroyed without being disabled (an engine reset) leave the list here.
		s_list.RemoveAll(c => c == null);
		if (s_list.Count == 0 || s_list[0] != this)
		{
			return;
		}
		current = this;
		if (onCustomInput != null)
		{
			onCustomInput();
		}
	}
}
