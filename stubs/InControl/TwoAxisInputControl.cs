// Stand-in for InControl (controller input): a stick or direction pad.
namespace InControl
{
	/// <summary>
	/// X and Y from -1 to 1, with each of the four directions as a control of its own.
	/// </summary>
	public class TwoAxisInputControl
	{
		public readonly OneAxisInputControl Up = new OneAxisInputControl();
		public readonly OneAxisInputControl Down = new OneAxisInputControl();
		public readonly OneAxisInputControl Left = new OneAxisInputControl();
		public readonly OneAxisInputControl Right = new OneAxisInputControl();

		private float m_stateThreshold;

		public float X { get; private set; }

		public float Y { get; private set; }

		/// <summary>
		/// Share of the travel past which a direction counts as pressed.
		/// </summary>
		public float StateThreshold
		{
			get { return m_stateThreshold; }
			set
			{
				m_stateThreshold = value;
				Up.StateThreshold = Down.StateThreshold = Left.StateThreshold = Right.StateThreshold = value;
			}
		}

		internal void UpdateWithAxes(float x, float y, float time)
		{
			X = x;
			Y = y;
			Up.UpdateWithValue(y > 0f ? y : 0f, time);
			Down.UpdateWithValue(y < 0f ? -y : 0f, time);
			Left.UpdateWithValue(x < 0f ? -x : 0f, time);
			Right.UpdateWithValue(x > 0f ? x : 0f, time);
		}
	}
}
