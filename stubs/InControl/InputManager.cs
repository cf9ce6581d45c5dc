// Stand-in for InControl (controller input): the device manager.
namespace InControl
{
	public static class InputManager
	{
		private static readonly InputDevice s_keyboard = new InputDevice(true);

		/// <summary>
		/// The device last used: the keyboard, read afresh each frame.
		/// </summary>
		public static InputDevice ActiveDevice
		{
			get
			{
				s_keyboard.Update();
				return s_keyboard;
			}
		}
	}
}
