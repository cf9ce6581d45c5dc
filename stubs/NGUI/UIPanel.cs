// Stand-in for NGUI (the UI toolkit): a panel, the clipping window and batch of the widgets
// under it.
using UnityEngine;

/// <summary>
/// Clips its widgets to baseClipRegion (centre x, y and size z, w in local space) shifted by
/// clipOffset.
/// </summary>
public class UIPanel : UIRect
{
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipOffset;

	[SerializeField] private float m_alpha = 1f;

	internal readonly UIDrawCall m_drawCall = new UIDrawCall();

	public override float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp01(value); }
	}

	public float width
	{
		get { return baseClipRegion.z; }
	}

	/// <summary>
	/// The offset that moves content spanning min..max inside the clip window: content smaller
	/// than the window is pulled inside it, larger content is pulled to cover it.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float cx = baseClipRegion.x + clipOffset.x;
		float cy = baseClipRegion.y + clipOffset.y;
		return new Vector3(
			Constrain(min.x, max.x, cx - baseClipRegion.z * 0.5f, cx + baseClipRegion.z * 0.5f),
			Constrain(min.y, max.y, cy - baseClipRegion.w * 0.5f, cy + baseClipRegion.w * 0.5f),
			0f);
	}

	private static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		bool larger = max - min > areaMax - areaMin;
		if (larger ? min > areaMin : min < areaMin)
		{
			return areaMin - min;
		}
		if (larger ? max < areaMax : max > areaMax)
		{
			return areaMax - max;
		}
		return 0f;
	}
}
