using UnityEngine;

/// <summary>
/// Turns drags on this object into two axis values and pinches into a zoom value. Each axis keeps
/// its speed, stays within its limit and, once released, eases back to its default if asked to.
/// </summary>
public class GUITouchInteraction : MonoBehaviour
{
	/// <summary>
	/// One value driven by touch: read it as a float.
	/// </summary>
	[System.Serializable]
	public class Axis
	{
		public float defaultValue;
		public FloatRange limit = new FloatRange(-1000f, 1000f);
		public bool returnToDefault = true;
		[Tooltip("Fraction of the way back to the default covered per second once released")]
		public float returnRate = 8f;
		[Tooltip("Value change per pixel dragged (per pixel of pinch distance for zoom)")]
		public float sensitivity = 1f;

		private float m_value;
		private float m_speed;

		public float Speed { get { return m_speed; } }

		public void Reset(float value)
		{
			m_value = Mathf.Clamp(value, limit.min, limit.max);
			m_speed = 0f;
		}

		public void Move(float delta, float deltaTime)
		{
			float previous = m_value;
			m_value = Mathf.Clamp(m_value + delta * sensitivity, limit.min, limit.max);
			if (deltaTime > 0f)
			{
				m_speed = (m_value - previous) / deltaTime;
			}
		}

		public void Release(float deltaTime)
		{
			if (returnToDefault)
			{
				float previous = m_value;
				m_value = Mathf.Lerp(m_value, defaultValue, Mathf.Clamp01(returnRate * deltaTime));
				m_speed = deltaTime > 0f ? (m_value - previous) / deltaTime : 0f;
			}
			else
			{
				m_speed = 0f;
			}
		}

		public static implicit operator float(Axis axis)
		{
			return axis.m_value;
		}
	}

	/// <summary>
	/// Whether the current press is dragging; clearing it ignores the rest of that drag.
	/// </summary>
	public class DragState
	{
		public bool IsDragging { get; set; }
	}

	public Axis DragX = new Axis();
	public Axis DragY = new Axis();
	public Axis zoom = new Axis { defaultValue = 1f, limit = new FloatRange(0.5f, 3f), sensitivity = 0.005f };

	public DragState Draggable = new DragState();

	private float m_pinchDistance;

	public bool IsPressed { get; set; }

	/// <summary>
	/// Puts every axis back on its default at once.
	/// </summary>
	public void Reset()
	{
		DragX.Reset(DragX.defaultValue);
		DragY.Reset(DragY.defaultValue);
		zoom.Reset(zoom.defaultValue);
		Draggable.IsDragging = false;
	}

	private void Awake()
	{
		Reset();
	}

	private void OnPress(bool isPressed)
	{
		IsPressed = isPressed;
		Draggable.IsDragging = isPressed;
	}

	private void OnDrag(Vector2 delta)
	{
		if (!Draggable.IsDragging || Input.touchCount > 1)
		{
			return;
		}

		DragX.Move(delta.x, Time.unscaledDeltaTime);
		DragY.Move(delta.y, Time.unscaledDeltaTime);
	}

	private void Update()
	{
		float deltaTime = Time.unscaledDeltaTime;

		if (Input.touchCount >= 2)
		{
			float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			if (m_pinchDistance > 0f)
			{
				zoom.Move(distance - m_pinchDistance, deltaTime);
			}
			m_pinchDistance = distance;
		}
		else
		{
			m_pinchDistance = 0f;
			if (!IsPressed)
			{
				zoom.Release(deltaTime);
			}
		}

		if (!IsPressed)
		{
			DragX.Release(deltaTime);
			DragY.Release(deltaTime);
		}
	}
}
