using UnityEngine;

public class AmbientPigeon : MonoBehaviour {
	public FloatRange idleDelay;
	public float flinchChance;
	public Animation anim;
	public AnimationClip[] idleClips;
	public AnimationClip[] flinchClips;
	
	void OnTriggerEnter2D(Collider2D collider) {
		if(Random.value <= flinchChance) {
			AnimationClip clip = flinchClips[Random.Range(0, flinchClips.Length)];
			anim.Play(clip.name);
			// Delay the next idle until the flinch clip finishes, plus the usual random delay,
			// e.g. a 1.2s clip and 3s gives 4.2s.
			idleTimer_ = clip.length + idleDelay.GetRandomValue();
		}
	}

	void OnEnable() {
		idleTimer_ = idleDelay.GetRandomValue();
	}

	void Update() {
		idleTimer_ -= Time.deltaTime;
		if(idleTimer_ <= 0.0f) {
			anim.Play(idleClips[Random.Range(0, idleClips.Length)].name);
			idleTimer_ = idleDelay.GetRandomValue();
		}
	}

	float idleTimer_;
}
