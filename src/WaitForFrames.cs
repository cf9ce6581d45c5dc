using UnityEngine;

/// <summary>
/// Waits a number of frames.
/// </summary>
public class WaitForFrames : CustomYieldInstruction
{
	private int m_endFrame;

	public WaitForFrames(int frames)
	{
		m_endFrame = Time.frameCount + frames;
	}

	public override bool keepWaiting
	{
		get { return Time.frameCount < m_endFrame; }
	}
}
