using UnityEngine;

public class LowGravityRotator : MonoBehaviour
{
	public float rotationSpeed = -55.0f;

	public GoEaseType easeOutFunc = GoEaseType.BackOut;
	public float easeOutDuration = 1.0f;

	/// <summary>
	/// Its material is read without null checks in Update, so it must be assigned.
	/// </summary>
	public Renderer stretchMaterialRenderer;		// stretch call-outs to indicate that the effect is about to end
	public Vector2 stretchMaterialTargetTiling = new Vector2(1f, 15f);

	private float m_easeOutTimer = 0.0f;
	private float m_easeOutStartRotation = 0.0f;
	private float m_easeOutEndRotation = 360.0f;
	private Material m_stretchMaterial;
	private Vector2 m_stretchMaterialBaseScale;

	private void Awake()
	{
		if (stretchMaterialRenderer)
		{
			m_stretchMaterial = stretchMaterialRenderer.material;
			m_stretchMaterialBaseScale = m_stretchMaterial.mainTextureScale;
		}
	}

	/// <summary>
	/// Timer is set to the full duration so no ease-out runs until the effect has been active.
	/// </summary>
	private void OnEnable()
	{
		// Always start at the default position
		m_easeOutTimer = easeOutDuration;
		transform.localRotation = Quaternion.identity;

		if (m_stretchMaterial)
		{
			m_stretchMaterial.mainTextureScale = m_stretchMaterialBaseScale;
		}
	}

	private void Update()
	{
		// Spins only while more than easeOutDuration is left. With 12 s duration and 1 s ease-out,
		// spinning stops at 11 s and the ease-out begins.
		if (Singleton<LowGravity>.Instance && Singleton<LowGravity>.Instance.IsActive && (Singleton<LowGravity>.Instance.TimeRemaining > easeOutDuration))
		{
			m_easeOutTimer = 0.0f;
			transform.localEulerAngles += new Vector3(0.0f, rotationSpeed * Time.deltaTime, 0.0f);

			m_stretchMaterial.mainTextureScale = stretchMaterialTargetTiling;
		}
		else if (m_easeOutTimer < easeOutDuration)
		{
			// The first ease-out frame captures the current angle. The timer is zeroed every
			// active frame, so this runs once per ease-out.
			if (m_easeOutTimer == 0.0f)
			{
				m_easeOutStartRotation = transform.localEulerAngles.y;
				m_easeOutEndRotation = 0.0f;
			}

			m_easeOutTimer += Time.deltaTime;

			// Snaps to the exact rest pose so the ease curve leaves no residue.
			if (m_easeOutTimer >= easeOutDuration)
			{
				transform.localRotation = Quaternion.identity;

				m_stretchMaterial.mainTextureScale = m_stretchMaterialBaseScale;
			}
			else
			{
				GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(easeOutFunc);
				float easeFactor = easeFunc(m_easeOutTimer / easeOutDuration, 0.0f, 1.0f, 1.0f);
	
				// A BackOut ease overshoots past 1, so the angle briefly passes zero.
				transform.localEulerAngles = new Vector3(0, Mathf.Lerp(m_easeOutStartRotation, m_easeOutEndRotation, easeFactor), 0);

				// Restore stretching
				m_stretchMaterial.mainTextureScale = Vector2.Lerp(stretchMaterialTargetTiling, m_stretchMaterialBaseScale, easeFactor);
			}
		}	
	}
}
