/*
 * Sends the model a "lean" value: the signed angle between the current Z rotation and a lagging,
 * filtered copy of it. Turning therefore makes it lean, and the lean fades once rotation stops.
 */
using UnityEngine;

public class BoardParamAnimator : MonoBehaviour
{
    public ModelRenderer model = null;
    public float angleFilter = 5f;

    private float m_lastAngle = 0f;

    private void OnEnable()
    {
        m_lastAngle = transform.eulerAngles.z;
    }

    private void Update()
    {
        float currentAngle = transform.eulerAngles.z;
        m_lastAngle = Mathf.LerpAngle( m_lastAngle, currentAngle, angleFilter * Time.deltaTime );
        float angleDiff = Mathf.DeltaAngle( currentAngle, m_lastAngle );
        model.SetFloat( "lean", angleDiff );
    }
}
