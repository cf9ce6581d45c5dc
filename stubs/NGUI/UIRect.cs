// Stand-in for NGUI (the UI toolkit): the base of widgets and panels, with their anchors.
using UnityEngine;

/// <summary>
/// A rectangle of the UI: cached transform and game object, alpha, and left/right anchors.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One edge's anchor: a point relative to the target's span (0 left, 1 right) plus pixels.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public bool isAnchoredHorizontally
	{
		get { return leftAnchor.target || rightAnchor.target; }
	}

	/// <summary>
	/// Lays the rectangle out against its anchor targets. Layout belongs to the renderer, which the
	/// stand-in does not have, so the anchors only hold their values.
	/// </summary>
	public void UpdateAnchors()
	{
	}
}
