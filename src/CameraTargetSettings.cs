using System;

using UnityEngine;

[Serializable]
public class CameraTargetSettings
{
	public Vector3 offset = new Vector3(0f, 0f, -50f);
	public Vector2 centre = new Vector2(0.5f, 0.5f);
	public Vector3 rotation = new Vector3(0f, 0f, 0f);
	public float zoom = 1f;
	public float fovScale = 1f;

	public void Copy(CameraTargetSettings other)
	{
		offset = other.offset;
		centre = other.centre;
		rotation = other.rotation;
		zoom = other.zoom;
		fovScale = other.fovScale;
	}

	public void LerpTo(CameraTargetSettings other, float t)
	{
		offset = Vector3.Lerp(offset, other.offset, t);
		centre = Vector2.Lerp(centre, other.centre, t);
		rotation = Vector3.Lerp(rotation, other.rotation, t);
		zoom = Mathf.Lerp(zoom, other.zoom, t);
		fovScale = Mathf.Lerp(fovScale, other.fovScale, t);
	}
}
