/*
 * Describes a background prop for the spawn manager: its layer, spacing, occurrence weight, trim,
 * terrain rules and cached local bounds. With snapToScreenEdge set, each LateUpdate pulls the
 * object down so the bottom of its bounds is not above the camera's lower viewport edge at its
 * depth (the upper edge when flipped).
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundObject : MonoBehaviour
{
	public BackgroundLayer layer;
	public FloatRange separation;
	public int occurances				= 1;
	public float boundsTrimX;
	public bool matchTerrainHeight		= false;
	public bool snapToScreenEdge		= false;
	public bool randomiseRotation		= false;

	[HideInInspector] [SerializeField]
	private Bounds m_localBounds;
	public Bounds LocalBounds
	{
		get { return m_localBounds; }
		set { m_localBounds = value; }
	}

	public List<string> terrainChunkBlackList	= new List<string>();


	private void LateUpdate()
	{
		if (snapToScreenEdge)
		{
			Vector3 bottomLeftPoint = MainCamera.Instance.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, MainCamera.Instance.FlipVertical ? 1 : 0, transform.position.z + m_localBounds.max.z));

			float testBottom = transform.position.y + m_localBounds.min.y;

			if (testBottom > bottomLeftPoint.y)
			{
				Vector3 pos = transform.position;
				// Only moves down; an object whose bottom is already below the edge stays where it
				// is.
				pos.y -= testBottom - bottomLeftPoint.y;
				transform.position = pos;
			}
		}
	}
}
