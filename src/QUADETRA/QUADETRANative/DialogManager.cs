using System;
using QUADETRA.QUADETRAUtils;
using StandIns;

namespace QUADETRA.QUADETRANative
{
	/// <summary>
	/// Native message dialogs; the action runs when the player presses the button.
	/// </summary>
	public class DialogManager : SingletonGO<DialogManager>
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void Message(string title, string text, string button, Action pressed)
		{
			DeviceServices.ShowDialog(title, text, button, pressed);
		}
	}
}
