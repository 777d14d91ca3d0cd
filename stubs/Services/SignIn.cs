// Stand-in for the game-services sign-in: every attempt is counted and answered "not signed in".
using System;

namespace StandIns
{
	public static class SignIn
	{
		public static int Attempts;

		public static void Authenticate(Action<bool> done)
		{
			Attempts++;
			done(false);
		}
	}
}
