// Stand-in for InControl (controller input): a controller. The stand-in's device is the keyboard
// of the engine (UnityEngine.Input): arrows or WASD steer, Space is Action1, Backspace Action2,
// X Action3 and Tab the Command button.
using UnityEngine;

namespace InControl
{
	/// <summary>
	/// A controller's buttons and sticks. Null is the device of no controller: it never reports a
	/// press.
	/// </summary>
	public class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice(false);

		public readonly OneAxisInputControl Action1 = new OneAxisInputControl();
		public readonly OneAxisInputControl Action2 = new OneAxisInputControl();
		public readonly OneAxisInputControl Action3 = new OneAxisInputControl();
		public readonly OneAxisInputControl Command = new OneAxisInputControl();
		public readonly TwoAxisInputControl LeftStick = new TwoAxisInputControl();
		public readonly TwoAxisInputControl DPad = new TwoAxisInputControl();

		/// <summary>
		/// Whichever of the left stick and the direction pad is pushed further.
		/// </summary>
		public readonly TwoAxisInputControl Direction = new TwoAxisInputControl();

		private readonly bool m_isKeyboard;
		private int m_updatedFrame = -1;

		internal InputDevice(bool isKeyboard)
		{
			m_isKeyboard = isKeyboard;
		}

		/// <summary>
		/// Reads the keyboard, once a frame.
		/// </summary>
		internal void Update()
		{
			if (!m_isKeyboard || m_updatedFrame == Time.frameCount)
			{
				return;
			}
			m_updatedFrame = Time.frameCount;
			float time = Time.realtimeSinceStartup;
			Action1.UpdateWithValue(Key(KeyCode.Space), time);
			Action2.UpdateWithValue(Key(KeyCode.Backspace), time);
			Action3.UpdateWithValue(Key(KeyCode.X), time);
			Command.UpdateWithValue(Key(KeyCode.Tab), time);
			float stickX = Key(KeyCode.D) - Key(KeyCode.A);
			float stickY = Key(KeyCode.W) - Key(KeyCode.S);
			float padX = Key(KeyCode.RightArrow) - Key(KeyCode.LeftArrow);
			float padY = Key(KeyCode.UpArrow) - Key(KeyCode.DownArrow);
			LeftStick.UpdateWithAxes(stickX, stickY, time);
			DPad.UpdateWithAxes(padX, padY, time);
			bool stick = stickX * stickX + stickY * stickY > padX * padX + padY * padY;
			Direction.UpdateWithAxes(stick ? stickX : padX, stick ? stickY : padY, time);
		}

		private static float Key(KeyCode key)
		{
			return Input.GetKey(key) ? 1f : 0f;
		}
	}
}
