/*
 * Keeps a target rotation whose right axis points opposite to the last significant movement. It
 * re-samples only after the object has moved at least movementThreshold from the last sampled
 * position, and stores the result in a public field.
 */
using UnityEngine;

public class ScarfRotator : MonoBehaviour {
	public float movementThreshold = 2f;

	private Vector2 m_lastPosition = new Vector2();
	public Quaternion m_targetRotation = new Quaternion();

	private void OnEnable()
	{
		m_lastPosition = transform.position;
		m_targetRotation = Quaternion.identity;
	}

	private void LateUpdate()
	{
		Vector2 curPosition = transform.position;
        Vector2 disp = ( curPosition - m_lastPosition );
        float posDelta = disp.magnitude;
        if( posDelta >= movementThreshold )
        {
            // For example, a move of (3, 0) gives the direction (-1, 0), so the right axis faces
            // backward along the path.
            Vector2 secondaryDir = disp / -posDelta;
            m_targetRotation = GeometryUtils.QuaternionFromRight( secondaryDir ); 
            m_lastPosition = curPosition;
        }
	}
}
