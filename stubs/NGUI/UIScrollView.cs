// Stand-in for NGUI (the UI toolkit): a draggable scroll view, moving its panel's content while
// the clip window stays put.
using UnityEngine;

/// <summary>
/// Scrolls the widgets under its panel by moving the panel's transform against its clip offset.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted
	}

	public Movement movement = Movement.Horizontal;

	/// <summary>
	/// Share of the clip window that a unit of Scroll glides.
	/// </summary>
	public float scrollWheelFactor = 0.25f;

	/// <summary>
	/// World-space distance still to glide; spent over the next frames.
	/// </summary>
	public Vector3 currentMomentum = Vector3.zero;

	private const float MomentumDampening = 9f;

	private UIPanel m_panel;
	private Bounds m_bounds;
	private bool m_boundsValid;
	private bool m_isDragging;

	public UIPanel panel
	{
		get
		{
			if (m_panel == null)
			{
				m_panel = GetComponent<UIPanel>();
			}
			return m_panel;
		}
	}

	public bool isDragging
	{
		get { return m_isDragging; }
	}

	public bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	public bool canMoveVertically
	{
		get { return movement != Movement.Horizontal; }
	}

	/// <summary>
	/// Bounds of the widgets under the view in its local space; kept until InvalidateBounds.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			if (!m_boundsValid)
			{
				m_boundsValid = true;
				m_bounds = new Bounds();
				bool first = true;
				foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
				{
					Bounds b = widget.CalculateBounds(transform);
					if (first)
					{
						m_bounds = b;
						first = false;
					}
					else
					{
						m_bounds.Encapsulate(b);
					}
				}
			}
			return m_bounds;
		}
	}

	public void InvalidateBounds()
	{
		m_boundsValid = false;
	}

	/// <summary>
	/// Puts the content's top-left corner at the clip window's top-left corner.
	/// </summary>
	public void ResetPosition()
	{
		InvalidateBounds();
		Bounds b = bounds;
		UIPanel p = panel;
		Vector4 clip = p.baseClipRegion;
		float left = clip.x + p.clipOffset.x - clip.z * 0.5f;
		float top = clip.y + p.clipOffset.y + clip.w * 0.5f;
		MoveRelative(new Vector3(canMoveHorizontally ? left - b.min.x : 0f, canMoveVertically ? top - b.max.y : 0f, 0f));
		currentMomentum = Vector3.zero;
	}

	/// <summary>
	/// Moves the content by a local offset.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	/// <summary>
	/// Moves the content by a world-space offset.
	/// </summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	/// <summary>
	/// Brings content that has left the clip window back, at once or by a spring. True when it had
	/// to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally)
		{
			constraint.x = 0f;
		}
		if (!canMoveVertically)
		{
			constraint.y = 0f;
		}
		if (constraint.sqrMagnitude <= 0.1f)
		{
			return false;
		}
		currentMomentum = Vector3.zero;
		if (instant)
		{
			MoveRelative(constraint);
		}
		else
		{
			SpringPanel.Begin(panel.cachedGameObject, transform.localPosition + constraint, 13f);
		}
		return true;
	}

	/// <summary>
	/// Mouse-wheel style scrolling: adds glide along the axis the view moves on.
	/// </summary>
	public void Scroll(float delta)
	{
		Vector4 clip = panel.baseClipRegion;
		Vector3 glide = canMoveVertically ? new Vector3(0f, delta * scrollWheelFactor * clip.w, 0f) : new Vector3(delta * scrollWheelFactor * clip.z, 0f, 0f);
		currentMomentum += transform.TransformVector(glide);
	}

	//---------------------------------------------------------------------------------------------
	// Dragging (from UIDragScrollView) and gliding

	internal void Press(bool pressed)
	{
		if (pressed)
		{
			currentMomentum = Vector3.zero;
		}
		else
		{
			m_isDragging = false;
			RestrictWithinBounds(false);
		}
	}

	/// <summary>
	/// Follows a drag of delta screen pixels.
	/// </summary>
	internal void Drag(Vector2 delta)
	{
		m_isDragging = true;
		float scale = UIRoot.GetPixelSizeAdjustment(gameObject);
		MoveRelative(new Vector3(canMoveHorizontally ? delta.x * scale : 0f, canMoveVertically ? delta.y * scale : 0f, 0f));
	}

	private void LateUpdate()
	{
		if (m_isDragging || currentMomentum == Vector3.zero)
		{
			return;
		}
		if (currentMomentum.sqrMagnitude < 1e-8f)
		{
			currentMomentum = Vector3.zero;
			RestrictWithinBounds(false);
			return;
		}
		Vector3 step = currentMomentum * (1f - Mathf.Exp(-MomentumDampening * Time.unscaledDeltaTime));
		currentMomentum -= step;
		MoveAbsolute(step);
	}
}
