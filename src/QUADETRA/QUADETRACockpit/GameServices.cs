using System;
using QUADETRA.QUADETRALogger;
using StandIns;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Game-services sign-in; a success is remembered so later starts sign in again.
	/// </summary>
	public class GameServices
	{
		public void Authenticate(Action<bool> callback)
		{
			SignIn.Authenticate(delegate(bool success)
			{
				Logger.d(Logger.Type.Cockpit, success ? "Signed in to game services" : "Game services sign-in failed");
				if (success)
				{
					GameServicesPrefs.ConnectedBefore = true;
				}
				if (callback != null)
				{
					callback(success);
				}
			});
		}
	}
}
