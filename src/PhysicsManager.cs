using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Answers where the ground is. Ground heights come from the terrain's surfaces: at an x alone
/// the ground is the lowest surface; under a point it is the highest surface at or below it.
/// Dynamic heights are found by casting down against colliders of the given layers. A cave is
/// wherever the terrain has a surface above its ground.
/// </summary>
public class PhysicsManager : Singleton<PhysicsManager>
{
	[Header("Dynamic probes")]
	[Tooltip("Length of the downward cast from a point")]
	public float dynamicProbeDistance = 100.0f;
	[Tooltip("Height above the highest surface that casts at an x start from")]
	public float dynamicProbeHeight = 50.0f;

	/// <summary>
	/// Scales the lateral drag of actors; set per location.
	/// </summary>
	public float LateralDragMultiplier
	{
		get { return m_lateralDragMultiplier; }
		set { m_lateralDragMultiplier = value; }
	}

	//--------------------------------------------------------------------------------------------
	// Ground
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// Height of the ground at x. Outside the laid terrain y gets the extrapolated height and the
	/// result is false.
	/// </summary>
	public bool GetGroundHeight(float x, ref float y)
	{
		Vector2 normal = Vector2.up;
		return GetGroundHeightAndNormal(x, ref y, ref normal);
	}

	/// <summary>
	/// Height of the ground under the point (see GetGroundHeightAndNormal).
	/// </summary>
	public bool GetGroundHeight(Vector2 point, ref float y)
	{
		Vector2 normal = Vector2.up;
		return GetGroundHeightAndNormal(point, ref y, ref normal);
	}

	public bool GetGroundHeightAndNormal(float x, ref float y, ref Vector2 normal)
	{
		Singleton<Terrain>.Instance.GetSurfaces(x, m_surfaces);

		if (m_surfaces.Count == 0)
		{
			GetExtrapolatedHeightAndNormal(x, ref y, ref normal);
			return false;
		}

		y = m_surfaces[0].height;
		normal = m_surfaces[0].normal;
		return true;
	}

	/// <summary>
	/// Highest surface at or below the point. A point under every surface is inside the ground and
	/// gets the lowest one. Outside the laid terrain y and normal get the extrapolated ground and
	/// the result is false.
	/// </summary>
	public bool GetGroundHeightAndNormal(Vector2 point, ref float y, ref Vector2 normal)
	{
		Singleton<Terrain>.Instance.GetSurfaces(point.x, m_surfaces);

		if (m_surfaces.Count == 0)
		{
			GetExtrapolatedHeightAndNormal(point.x, ref y, ref normal);
			return false;
		}

		Terrain.Surface ground = m_surfaces[0];

		for (int i = 1; i < m_surfaces.Count; ++i)
		{
			if (m_surfaces[i].height <= point.y)
			{
				ground = m_surfaces[i];
			}
		}

		y = ground.height;
		normal = ground.normal;
		return true;
	}

	//--------------------------------------------------------------------------------------------
	// Dynamic
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// First collider of the layers straight below the point, within dynamicProbeDistance.
	/// </summary>
	public bool GetDynamicHeightAndNormal(Vector2 point, LayerMask layerMask, out float height, out Vector2 normal)
	{
		return RaycastDown(point, dynamicProbeDistance, layerMask, out height, out normal);
	}

	/// <summary>
	/// First collider of the layers below a point dynamicProbeHeight above the highest surface at
	/// x.
	/// </summary>
	public bool GetDynamicHeightAndNormal(float x, LayerMask layerMask, out float height, out Vector2 normal)
	{
		Singleton<Terrain>.Instance.GetSurfaces(x, m_surfaces);

		float top = (m_surfaces.Count > 0) ? m_surfaces[m_surfaces.Count - 1].height : Singleton<Terrain>.Instance.GetExtrapolatedHeight(x);
		Vector2 origin = new Vector2(x, top + dynamicProbeHeight);

		return RaycastDown(origin, dynamicProbeHeight + dynamicProbeDistance, layerMask, out height, out normal);
	}

	/// <summary>
	/// First collider of the layers straight below the origin, within the distance.
	/// </summary>
	private static bool RaycastDown(Vector2 origin, float distance, LayerMask layerMask, out float height, out Vector2 normal)
	{
		RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.down, distance, layerMask.value);

		if (hit.collider != null)
		{
			height = hit.point.y;
			normal = hit.normal;
			return true;
		}

		height = 0.0f;
		normal = Vector2.up;
		return false;
	}

	/// <summary>
	/// The lowest surface at x, which is what anything that fell through the others lands on.
	/// False outside the laid terrain.
	/// </summary>
	public bool GetLowestDynamicHeight(float x, out float height)
	{
		Singleton<Terrain>.Instance.GetSurfaces(x, m_surfaces);

		if (m_surfaces.Count == 0)
		{
			height = 0.0f;
			return false;
		}

		height = m_surfaces[0].height;
		return true;
	}

	//--------------------------------------------------------------------------------------------
	// Caves
	//--------------------------------------------------------------------------------------------

	/// <summary>
	/// True between the ground and a surface above it.
	/// </summary>
	public bool IsPointInCave(Vector3 point)
	{
		Singleton<Terrain>.Instance.GetSurfaces(point.x, m_surfaces);

		return m_surfaces.Count > 1 && point.y >= m_surfaces[0].height && point.y < m_surfaces[m_surfaces.Count - 1].height;
	}

	/// <summary>
	/// True over the top of a cave.
	/// </summary>
	public bool IsPointAboveCave(Vector3 point)
	{
		Singleton<Terrain>.Instance.GetSurfaces(point.x, m_surfaces);

		return m_surfaces.Count > 1 && point.y >= m_surfaces[m_surfaces.Count - 1].height;
	}

	public bool IsPositionInOrAboveCave(int x)
	{
		Singleton<Terrain>.Instance.GetSurfaces(x, m_surfaces);

		return m_surfaces.Count > 1;
	}

	/// <summary>
	/// Height of the underside of the cave above the point: the lowest surface above it, when the
	/// point is in a cave.
	/// </summary>
	public bool GetCeilingHeight(Vector2 point, out float height)
	{
		Singleton<Terrain>.Instance.GetSurfaces(point.x, m_surfaces);

		if (m_surfaces.Count > 1 && point.y >= m_surfaces[0].height)
		{
			for (int i = 1; i < m_surfaces.Count; ++i)
			{
				if (m_surfaces[i].height > point.y)
				{
					height = m_surfaces[i].height;
					return true;
				}
			}
		}

		height = 0.0f;
		return false;
	}

	//--------------------------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------------------------

	private float m_lateralDragMultiplier = 1.0f;
	private List<Terrain.Surface> m_surfaces = new List<Terrain.Surface>();

	private void GetExtrapolatedHeightAndNormal(float x, ref float y, ref Vector2 normal)
	{
		Terrain terrain = Singleton<Terrain>.Instance;
		float height = terrain.GetExtrapolatedHeight(x);
		float slope = terrain.GetExtrapolatedHeight(x + 0.5f) - terrain.GetExtrapolatedHeight(x - 0.5f);

		y = height;
		normal = new Vector2(-slope, 1.0f).normalized;
	}
}
