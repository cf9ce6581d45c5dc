/*
 * Shows three frame-rate readings on labels every LateUpdate: an average over a fixed interval,
 * the instant rate of the last frame, and a low-pass average. OnEnable resets the accumulators, so
 * each enable starts the readings fresh.
 */
using UnityEngine;

public class GUIPiece_DebugProfiling : GUIPiece
{
	#region Member variables

	private int m_accumulatedFrameCount;
	private float m_accumulationTimeRemaining;
	private float m_accumulationFPS;
	private float m_lowpassFrameDuration;

	#endregion



	#region UI variables (Inspector)

	public float accumulationInterval = 0.5f;
	public float lowpassSamples = 15f;
	
	public UILabel accumulationLabel;
	public UILabel instantLabel;
	public UILabel lowpassLabel;

	#endregion



	#region MonoBehaviour methods

	protected override void OnEnable()
	{
		base.OnEnable();
		
		m_accumulatedFrameCount = 0;
		m_accumulationTimeRemaining = accumulationInterval;
		m_accumulationFPS = 0;
		m_lowpassFrameDuration = 0;
	}

	private void LateUpdate()
	{
		float deltaTime = Time.unscaledDeltaTime;
		// Frames with a near-zero unscaled delta are skipped, which keeps 1/deltaTime from
		// dividing by zero.
		if(deltaTime > Mathf.Epsilon)
		{
			// update accumulated average
			m_accumulationTimeRemaining -= deltaTime;
			m_accumulatedFrameCount++;

			// The divisor is the time actually elapsed including the overshoot: with a 0.5
			// interval, 31 frames and remaining at -0.02, the rate is 31 / 0.52 ≈ 59.6.
			if(m_accumulationTimeRemaining <= 0)
			{
				// compute accumulated fps
				m_accumulationFPS = m_accumulatedFrameCount / (accumulationInterval - m_accumulationTimeRemaining);
				
				// reset parameters
				m_accumulationTimeRemaining = accumulationInterval;
				m_accumulatedFrameCount = 0;
				
				// update label
				accumulationLabel.text = string.Format("{0:F2}", m_accumulationFPS);
			}

			// update lowpass average
			m_lowpassFrameDuration = (m_lowpassFrameDuration * (lowpassSamples - 1f) + deltaTime) / lowpassSamples;

			// compute fps
			float instantFPS = 1f / deltaTime;
			// The low-pass keeps (samples−1)/samples of the old duration, so with 15 samples each
			// frame adds 1/15; it starts at 0, hence the guard.
			float lowpassFPS = (m_lowpassFrameDuration > Mathf.Epsilon) ? 1f / m_lowpassFrameDuration : 0f;
				
			// update labels
			instantLabel.text = string.Format("{0:F2}", instantFPS);
			lowpassLabel.text = string.Format("{0:F2}", lowpassFPS);
		}
	}
	#endregion
}
