/*
 * Boots the game on a fresh device against a local server, records each new loading text, then
 * checks the load ends at 100%, registers once and scores within two seconds.
 */
using System.Collections.Generic;
using QUADETRA.QUADETRACockpit;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void LoadingRegistersTheDeviceAndOpensTheGame() => Isolated.Run(() =>
		{
			var server = new CockpitServer.Server(CockpitServer.Server.FreePort());
			var shown = new List<string>();
			Assert.True(Play.Start(server, () =>
			{
				string text = GameScenes.LoadingText != null ? GameScenes.LoadingText.text : null;
				// A text is kept only when it differs from the last one kept.
				if (text != null && (shown.Count == 0 || shown[shown.Count - 1] != text))
					shown.Add(text);
			}));
			Assert.Equal("100%", shown[shown.Count - 1]);
			Assert.True(shown.Count > 2);
			Assert.True(Cockpit.Instance.Initialized);
			Assert.Equal(1, server.Registrations);
			Assert.True(server.Users.ContainsKey(CockpitPrefs.UserId));
			Play.Seconds(2);
			Assert.True(int.Parse(Play.Text("Score")) > 0);
			server.Stop();
		});
	}
}
