// Stand-in for InControl (controller input): one control's value with its pressed, released and
// key-repeat states, updated once a frame.
using UnityEngine;

namespace InControl
{
	/// <summary>
	/// A button or one axis. Pressed when the value's size passes StateThreshold; while held it
	/// repeats after 0.8 s, then every 0.1 s.
	/// </summary>
	public class OneAxisInputControl
	{
		private const float FirstRepeatDelay = 0.8f;
		private const float RepeatDelay = 0.1f;

		public float StateThreshold;

		private float m_value;
		private bool m_state;
		private bool m_lastState;
		private bool m_repeated;
		private float m_nextRepeatTime;

		public float Value
		{
			get { return m_value; }
		}

		public bool IsPressed
		{
			get { return m_state; }
		}

		public bool WasPressed
		{
			get { return m_state && !m_lastState; }
		}

		public bool WasReleased
		{
			get { return !m_state && m_lastState; }
		}

		public bool WasRepeated
		{
			get { return m_repeated; }
		}

		/// <summary>
		/// Takes this frame's value.
		/// </summary>
		internal void UpdateWithValue(float value, float time)
		{
			m_value = value;
			m_lastState = m_state;
			m_state = Mathf.Abs(value) > StateThreshold;
			m_repeated = false;
			if (m_state && !m_lastState)
			{
				m_nextRepeatTime = time + FirstRepeatDelay;
			}
			else if (m_state && time >= m_nextRepeatTime)
			{
				m_repeated = true;
				m_nextRepeatTime = time + RepeatDelay;
			}
		}
	}
}
