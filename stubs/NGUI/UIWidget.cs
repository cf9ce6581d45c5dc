// Stand-in for NGUI (the UI toolkit): the base of everything drawn. Holds colour, size and
// pivot; corners and dimensions are computed from them as NGUI does.
using UnityEngine;

/// <summary>
/// A drawn rectangle of width x height placed on its transform by its pivot.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField] protected Color m_color = Color.white;
	[SerializeField] protected Pivot m_pivot = Pivot.Center;
	[SerializeField] protected int m_width = 100;
	[SerializeField] protected int m_height = 100;

	public virtual Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public override float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public Pivot pivot
	{
		get { return m_pivot; }
		set { m_pivot = value; }
	}

	public int width
	{
		get { return m_width; }
		set { m_width = value; }
	}

	public int height
	{
		get { return m_height; }
		set { m_height = value; }
	}

	public virtual int minWidth
	{
		get { return 2; }
	}

	/// <summary>
	/// The batch of the panel the widget is in; null outside a panel.
	/// </summary>
	public UIDrawCall drawCall
	{
		get
		{
			UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
			return panel != null ? panel.m_drawCall : null;
		}
	}

	/// <summary>
	/// Left, bottom, right and top edges in local space.
	/// </summary>
	public Vector4 drawingDimensions
	{
		get
		{
			float x0 = -pivotX * m_width;
			float y0 = -pivotY * m_height;
			return new Vector4(x0, y0, x0 + m_width, y0 + m_height);
		}
	}

	/// <summary>
	/// Bottom-left, top-left, top-right and bottom-right corners in world space.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(d.x, d.y, 0f),
				t.TransformPoint(d.x, d.w, 0f),
				t.TransformPoint(d.z, d.w, 0f),
				t.TransformPoint(d.z, d.y, 0f)
			};
		}
	}

	/// <summary>
	/// Bounds of the corners in the space of relativeParent.
	/// </summary>
	public Bounds CalculateBounds(Transform relativeParent)
	{
		Vector3[] corners = worldCorners;
		Bounds bounds = new Bounds(relativeParent.InverseTransformPoint(corners[0]), Vector3.zero);
		for (int i = 1; i < 4; i++)
		{
			bounds.Encapsulate(relativeParent.InverseTransformPoint(corners[i]));
		}
		return bounds;
	}

	private float pivotX
	{
		get
		{
			switch (m_pivot)
			{
			case Pivot.TopLeft: case Pivot.Left: case Pivot.BottomLeft: return 0f;
			case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: return 1f;
			default: return 0.5f;
			}
		}
	}

	private float pivotY
	{
		get
		{
			switch (m_pivot)
			{
			case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: return 0f;
			case Pivot.TopLeft: case Pivot.Top: case Pivot.TopRight: return 1f;
			default: return 0.5f;
			}
		}
	}
}
