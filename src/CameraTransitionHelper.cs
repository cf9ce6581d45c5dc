using UnityEngine;

[ExecuteInEditMode]
public class CameraTransitionHelper : MonoBehaviour
{
	public Vector3 offset = new Vector3(0f, 0f, -50f);
	public Vector2 centre = new Vector2(0.5f, 0.5f);
	public Vector3 rotation = new Vector3(0f, 0f, 0f);
	public float fovScale = 1f;

	public bool previewEnabled = false;
	public Vector3 previewOffset = new Vector3(0f, 1f, 0f);
	
	public bool IsPlaying
	{
		get
		{
			// Normalized time greater than 1 means the clip ran past its end, so it counts as
			// finished even if still playing.
			return GetComponent<Animation>().isPlaying && GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime <= 1f;
		}
	}

	public float AnimationRatio
	{
		get
		{
			return GetComponent<Animation>().isPlaying ? GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime : 1f;
		}
	}

	public void Play(AnimationClip clip, float speed)
	{
		m_animation.Stop();
		m_animation.clip = clip;
		m_animation[clip.name].speed = speed;
		m_animation.Play();
		// Sample applies the first frame at once, so readers see the new pose in the same frame.
		m_animation.Sample();
	}

	public void Stop()
	{
		m_animation.Stop();
	}

	private void Awake()
	{
		m_animation = GetComponent<Animation>();
	}

	private Animation m_animation;
}
