using UnityEngine;

/// <summary>
/// Mutable camera pose blended by screens. It is reused and copied, not reallocated, each frame.
/// </summary>
public class CameraTarget
{
	public Vector3 pos;
	public Vector3 offset;
	public Vector2 centre = new Vector2(0.5f, 0.5f);
	public Vector3 rotation;
	
	public float zoom = 1f;

	public float fovScale = 1f;

	public void Copy(CameraTarget other)
	{
		pos = other.pos;
		offset = other.offset;
		centre = other.centre;
		rotation = other.rotation;
		zoom = other.zoom;
		fovScale = other.fovScale;
	}

	public void EaseTo(CameraTarget other, GoEaseType easeType, float elapsedTime, float totalTime)
	{
		GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(easeType);
		// The elapsed time is clamped so the ease holds at t=1 once totalTime has passed.
		float t = easeFunc(Mathf.Min(elapsedTime, totalTime), 0f, 1f, totalTime);
		
		LerpTo(other, t);
	}

	public void LerpTo(CameraTarget other, float t)
	{
		pos = Vector3.Lerp(pos, other.pos, t);
		offset = Vector3.Lerp(offset, other.offset, t);
		centre = Vector2.Lerp(centre, other.centre, t);
		rotation = Vector3.Lerp(rotation, other.rotation, t);
		zoom = Mathf.Lerp(zoom, other.zoom, t);
		fovScale = Mathf.Lerp(fovScale, other.fovScale, t);
	}

	public void ApplySettings(CameraTargetSettings settings)
	{
		offset = settings.offset;
		centre = settings.centre;
		rotation = settings.rotation;
		zoom = settings.zoom;
		fovScale = settings.fovScale;
	}

	/// <summary>
	/// A frame-rate dependent exponential filter. With filter 4 at 60 fps, each frame covers about
	/// 6.7% of the gap, and a rate above 1 overshoots.
	/// </summary>
	public void FilterToSettings(CameraTargetSettings settings, float filter)
	{
		LerpToSettings(settings, filter * Time.deltaTime);
	}

	public void EaseToSettings(CameraTargetSettings settings, GoEaseType easeType, float elapsedTime, float totalTime)
	{
		GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(easeType);
		float t = easeFunc(Mathf.Min(elapsedTime, totalTime), 0f, 1f, totalTime);
		
		LerpToSettings(settings, t);
	}

	/// <summary>
	/// Unlike LerpTo, this leaves pos alone, because settings carry no position.
	/// </summary>
	public void LerpToSettings(CameraTargetSettings settings, float t)
	{
		offset = Vector3.Lerp(offset, settings.offset, t);
		centre = Vector2.Lerp(centre, settings.centre, t);
		rotation = Vector3.Lerp(rotation, settings.rotation, t);
		zoom = Mathf.Lerp(zoom, settings.zoom, t);
		fovScale = Mathf.Lerp(fovScale, settings.fovScale, t);
	}
}
