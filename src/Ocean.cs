using System;
using UnityEngine;

/// <summary>
/// Open water with rolling waves. The surface lies at the object's height plus the sum of its
/// waves, across width centred on the object.
/// </summary>
public class Ocean : MonoBehaviour
{
	[Serializable]
	public class Wave
	{
		public float amplitude = 0.5f;
		public float wavelength = 20.0f;
		[Tooltip("Units per second the crests travel along x")]
		public float speed = 4.0f;
	}

	public float width = 2000.0f;
	public Wave[] waves;

	public static Ocean Instance { get; private set; }

	/// <summary>
	/// Height and upward normal of the surface at x, now. False outside the ocean's width, where
	/// both are left as they were.
	/// </summary>
	public bool GetHeightAndNormal(float x, ref float height, ref Vector2 normal)
	{
		if (Mathf.Abs(x - transform.position.x) > width * 0.5f)
		{
			return false;
		}

		float slope = 0.0f;
		height = transform.position.y;

		foreach (Wave wave in waves)
		{
			float k = 2.0f * Mathf.PI / wave.wavelength;
			float phase = k * (x - wave.speed * Time.time);
			height += wave.amplitude * Mathf.Sin(phase);
			slope += wave.amplitude * k * Mathf.Cos(phase);
		}

		normal = new Vector2(-slope, 1.0f).normalized;
		return true;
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
