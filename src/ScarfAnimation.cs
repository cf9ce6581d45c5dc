/*
 * Once the attached model event arrives, drives a scarf pivot. Its Z rotation trails the direction
 * of movement, its yaw eases toward lookAtYaw while the camera's model look-at is on, and the
 * model's "speed" float follows movement speed. Freeze and thaw events set a model bool. Every
 * pivot update composes the filtered Euler angles with rotationOffset applied afterwards.
 */
using UnityEngine;

public class ScarfAnimation : MonoBehaviour
{
	public string freezeModelEvent = "freeze";
	public string thawModelEvent = "thaw";
	public string attachedModelEvent = "attached";
	public FloatRange animationSpeedRange = new FloatRange( 0.1f, 2f );
	public FloatRange movementSpeedRange = new FloatRange( 0f, 50f );
    public Transform pivot = null;
	public float secondaryRotationSpeedThreshold = 5f;
	public float secondaryRotationFilter = 5f;
	public float lookAtYaw = 45f;
	public float lookAtYawFilter = 15f;
	public Vector3 rotationOffset = new Vector3();

	private ModelMesh m_modelMesh = null;
	private bool m_isAttached = false;

	private Vector2 m_lastPosition = new Vector2();
	private Vector3 m_filteredRotation = new Vector3();
	private float m_targetAngle = 0f;
	
	private void OnModelEvent( ModelMesh.ModelEvent ev )
	{
		if( ev.name == attachedModelEvent )
		{
			// Attachment is handled once; later attach events are ignored. OnEnable re-runs the
			// reset for an attached scarf.
			if( !m_isAttached )
			{
				m_isAttached = true;
				OnAttached();
			}
		}
		else if( ev.name == freezeModelEvent )
		{
			// Freeze and thaw both write the bool named by freezeModelEvent, to true and to false.
			m_modelMesh.SetBool( freezeModelEvent, true );
		}
		else if( ev.name == thawModelEvent )
		{
			m_modelMesh.SetBool( freezeModelEvent, false );
		}
	}

	private void OnAttached()
	{
		m_lastPosition = pivot.position;
		// Starts trailing at 180 degrees, the angle movement in +X produces. The filtered value is
		// set directly so no lerp runs from a stale angle.
		m_targetAngle = 180f;
		
		// Pass to filtered rotation
		m_filteredRotation = new Vector3( 0f, 0f, m_targetAngle );
		pivot.rotation = Quaternion.Euler( m_filteredRotation ) * Quaternion.Euler( rotationOffset );
	}

	private void OnModelLookAtUpdated( Vector3 pos, bool snap )
	{
		// A snap applies the look-at yaw at once. Without a snap, LateUpdate eases toward it.
		if( snap )
		{
			m_filteredRotation.y = lookAtYaw;
			pivot.rotation = Quaternion.Euler( m_filteredRotation ) * Quaternion.Euler( rotationOffset );
		}
	}

	private void Awake()
	{
		m_modelMesh = GetComponent<ModelMesh>();
	}
	
	private void OnEnable()
	{
		if( m_isAttached )
		{
			OnAttached();
		}

		MainCamera.ModelLookAtUpdated += OnModelLookAtUpdated;
	}

	private void OnDisable()
	{
		MainCamera.ModelLookAtUpdated -= OnModelLookAtUpdated;
	}

	private void LateUpdate()
	{
		if( m_isAttached )
		{
            float yaw = MainCamera.Instance.EnableModelLookAt ? lookAtYaw : 0f;
			// Unscaled time lets the yaw keep easing when the time scale is zero.
			m_filteredRotation.y = Mathf.Lerp( m_filteredRotation.y, yaw, lookAtYawFilter * Time.unscaledDeltaTime );

			// With no game time passing, speed would divide by zero, so the speed update is
			// skipped and the trail angle heads back to 0.
			if( Time.deltaTime > float.Epsilon )
			{
				Vector2 curPosition = pivot.position;
				Vector2 disp = ( curPosition - m_lastPosition );
				float posDelta = disp.magnitude;
				float speed = posDelta / Time.deltaTime;
				
				// Movement speed is placed within movementSpeedRange and mapped to the matching
				// point of animationSpeedRange.
				float playbackSpeedNormalised = movementSpeedRange.GetNormalisedValue( speed );
				m_modelMesh.SetFloat( "speed", animationSpeedRange.GetValue( playbackSpeedNormalised ) );
				
				// Rotation from movement
				if( speed >= secondaryRotationSpeedThreshold )
				{
					// Dividing by the negative length gives a unit vector opposite to the motion.
					// For example, moving along +X gives (-1, 0) and an angle of 180.
					Vector2 secondaryDir = disp / -posDelta;
					m_targetAngle = Mathf.Atan2( secondaryDir.y, secondaryDir.x ) * Mathf.Rad2Deg;
				}
				
				// The reference position advances only on frames where time passed.
				m_lastPosition = curPosition;
			}
			else
			{
				m_targetAngle = 0f;
			}

			// Z
			m_filteredRotation.z = Mathf.LerpAngle( m_filteredRotation.z, m_targetAngle, secondaryRotationFilter * Time.deltaTime );
			pivot.rotation = Quaternion.Euler( m_filteredRotation ) * Quaternion.Euler( rotationOffset );
		}
	}
}
