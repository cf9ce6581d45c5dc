using UnityEngine;

/// <summary>
/// Water running down the slope. Its surface is a spline, and the river is only where the spline
/// is.
/// </summary>
public class River : MonoBehaviour
{
	public Spline surface;

	public static River Instance { get; private set; }

	/// <summary>
	/// Height and upward normal of the surface at x. False where the river is not.
	/// </summary>
	public bool GetHeightAndNormal(float x, out float height, out Vector3 normal)
	{
		Spline.Node[] nodes = surface.Nodes;
		float startX = surface.transform.TransformPoint(nodes[0].pos).x;
		float endX = surface.transform.TransformPoint(nodes[nodes.Length - 1].pos).x;

		if (x < startX || x > endX)
		{
			height = 0.0f;
			normal = Vector3.up;
			return false;
		}

		// Slope from two samples half a unit either side, kept on the river
		float x0 = Mathf.Max(startX, x - 0.5f);
		float x1 = Mathf.Min(endX, x + 0.5f);
		float y0 = GetHeight(x0);
		float y1 = GetHeight(x1);
		float slope = (x1 > x0) ? (y1 - y0) / (x1 - x0) : 0.0f;

		height = GetHeight(x);
		normal = new Vector3(-slope, 1.0f, 0.0f).normalized;
		return true;
	}

	private float GetHeight(float x)
	{
		float localX = surface.transform.InverseTransformPoint(new Vector3(x, 0.0f, 0.0f)).x;
		return surface.GetWorldPos(localX).y;
	}

	private void OnEnable()
	{
		Instance = this;
	}

	private void OnDisable()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
