using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRATallador;
using QUADETRA.QUADETRAUtils;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Cockpit's jobs through the game's scenes. Tests that start the game more than once keep one
	/// server outside the isolated starts and hand its address and the device folder on through the
	/// environment, as a phone keeps its storage between launches.
	/// </summary>
	public class CockpitTests
	{
		/// <summary>
		/// Outside writes these variables and every Launch and Internal read them.
		/// </summary>
		const string UrlVar = "COCKPIT_TESTS_URL", DirVar = "COCKPIT_TESTS_DIR";

		/// <summary>
		/// Starts a server on a free port and publishes its URL and a new, uniquely named temp
		/// folder. The folder is only named here, and Launch creates its subfolders. The caller
		/// owns the returned server and stops it.
		/// </summary>
		static CockpitServer.Server Outside()
		{
			var server = new CockpitServer.Server(CockpitServer.Server.FreePort());
			server.Start();
			Environment.SetEnvironmentVariable(UrlVar, server.Url);
			Environment.SetEnvironmentVariable(DirVar, Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")));
			return server;
		}

		/// <summary>
		/// The device's internal storage in the kept folder, used outside the isolated runs so that
		/// setup and assertions can reach files the game keeps there, such as device-id and
		/// PlayerPrefs.json.
		/// </summary>
		static string Internal => Path.Combine(Environment.GetEnvironmentVariable(DirVar), "internal");

		// A launch on the kept device folder against the kept server, until the game scene is on.
		static void Launch()
		{
			string dir = Environment.GetEnvironmentVariable(DirVar);
			// Paths and folders are set before anything loads, so prefs and files written during
			// loading land in the kept folder and are there for the next launch.
			Application.persistentDataPath = Path.Combine(dir, "internal");
			Application.dataPath = Path.Combine(dir, "data");
			Directory.CreateDirectory(Application.persistentDataPath);
			Directory.CreateDirectory(Application.dataPath);
			CockpitSettings.Instance.localURL = Environment.GetEnvironmentVariable(UrlVar);
			Load();
		}

		static void Load()
		{
			// Scenes must be registered first, because LoadScene on an unregistered name only logs
			// an error and loads nothing, leaving the wait below to run out.
			GameScenes.Register();
			SceneManager.LoadScene("Loading");
			// The 40-second limit leaves room above the 30-second loading timeout that
			// WithoutServerOrCockpitStartUpEndsAtHundred shows.
			Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "gameScene", 40f));
		}

		static int Count(CockpitServer.Server server, string request)
		{
			// Requests are logged as "METHOD path" strings and matched exactly, so "GET
			// rest/users/1/games/1/parameters/" counts only that method on that path. The lock
			// holds the list still while it is counted.
			lock (server) return server.Requests.Count(r => r == request);
		}

		/// <summary>
		/// Three launches share one server and one device folder. The first registers. The second
		/// logs in with the stored id. The third has lost both its prefs and its server record and
		/// registers again.
		/// </summary>
		[Fact]
		public void UserRegistersOnceThenLogsInWithTheStoredIdOrIsTakenBackByTheServer()
		{
			var server = Outside();
			Isolated.Run(() =>
			{
				Launch();
				Assert.Equal(1, CockpitPrefs.UserId);
				Assert.Equal(1, CockpitPrefs.GameId);
				Assert.Equal("android", CockpitPrefs.GamePlatform);
				Assert.Equal("https://play.google.com/store/apps/details?id=com.example.sledrun", CockpitPrefs.GameStoreUrl);
				Assert.Empty(Engine.Exceptions);
			});
			// Waits in real time, up to 5000 ms, because the login log may not be complete when
			// the isolated run returns.
			Assert.True(SpinWait.SpinUntil(() => server.LoginLogs.Count == 1, 5000));
			Assert.Equal(1, server.Registrations);
			Assert.Equal(1, server.TokensIssued);
			// The server's record for user 1 carries the identifier the game wrote to device-id,
			// the device model, and the game id as a string.
			Assert.Equal(File.ReadAllText(Path.Combine(Internal, "device-id")), (string)server.Users[1]["deviceIdentifier"]);
			Assert.Equal(SystemInfo.deviceModel, (string)server.Users[1]["deviceModel"]);
			Assert.Equal("1", (string)server.Users[1]["gameId"]);

			// The stored id skips registration; the stored token, live on the server but expired on the device, is renewed.
			Isolated.Run(() =>
			{
				// The path is set before the write so that the expiration lands in the kept
				// folder's prefs. An expiration of now makes the stored token count as expired, so
				// TokensIssued goes from 1 to 2 while Registrations stays at 1.
				Application.persistentDataPath = Internal;
				CockpitPrefs.AccessTokenExpirationDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				Launch();
				Assert.Empty(Engine.Exceptions);
			});
			Assert.True(SpinWait.SpinUntil(() => server.LoginLogs.Count == 2, 5000));
			Assert.Equal(1, server.Registrations);
			Assert.Equal(2, server.TokensIssued);

			// The app's data is cleared while the server keeps the device; its data delete fails, the update still runs.
			File.Delete(Path.Combine(Internal, "PlayerPrefs.json"));
			// Taken under the server's lock. With PlayerPrefs.json also gone, the device has no
			// stored id and the server has no user 1.
			lock (server) server.Users.Remove(1);
			// Requests before this point belong to earlier launches and are skipped below.
			int from = server.Requests.Count;
			Isolated.Run(() =>
			{
				Launch();
				Assert.Equal(1, CockpitPrefs.UserId);
				Assert.Empty(Engine.Exceptions);
			});
			// Each launch sends one login request for user 1, so the third one marks this launch's
			// login.
			Assert.True(SpinWait.SpinUntil(() => Count(server, "POST rest/users/1/games/1/users-login/") == 3, 5000));
			string[] requests;
			lock (server) requests = server.Requests.Skip(from).ToArray();
			// Only registrations, deletes and puts are kept, so gets in between don't matter. The
			// asserted order is: register, delete the game data, then update the user.
			Assert.Equal(new[] { "POST rest/users/", "DELETE rest/users/1/games/1/data/", "PUT rest/users/1/" },
				requests.Where(r => r == "POST rest/users/" || r.StartsWith("DELETE") || r.StartsWith("PUT")));
			// A second registration, yet the stored id is 1 again, as asserted inside the run.
			Assert.Equal(2, server.Registrations);
			server.Stop();
		}

		/// <summary>
		/// One start followed by four refetches. Each refetch replaces the server's parameters,
		/// calls ReInit and waits for Initialized. The in-game parameters and the release-manager
		/// table are each checked on their own.
		/// </summary>
		[Fact]
		public void GameParametersAreStoredWhenNewerAndEachPartFinishesItsStep() => Isolated.Run(() =>
		{
			// Json.NET accepts the single-quoted JSON. The start sees coins 5 with lastUpdated 100
			// and no release managers.
			var data = JObject.Parse("{'parameters':{'inGameParameters':{'lastUpdated':'100','data':{'g':{'c':{'name':'coins','value':'5'}}}}}}");
			var server = new CockpitServer.Server(CockpitServer.Server.FreePort(), data);
			Assert.True(Play.Start(server));
			Assert.Equal("5", InGameParameters.GetParam("coins"));
			Assert.Equal("Get 5 coins", CockpitPrefs.ReplaceMessageVars("Get [coins] coins"));
			// No release manager has been served yet, so no Rewards table exists.
			Assert.False(Tallador.Instance.TableExist("Rewards"));
			var parameters = GameParameters.Instance(CockpitPrefs.UserId, CockpitPrefs.GameId);
			Action<string, string, string> fetch = (inGame, rewards, coins) =>
			{
				data["parameters"] = JObject.Parse("{'inGameParameters':" + inGame + ",'releaseManagers':{'elements':[{'name':'Rewards'," + rewards + "}]}}");
				parameters.ReInit();
				Assert.True(Play.Until(() => parameters.Initialized));
				Assert.Equal(coins, InGameParameters.GetParam("coins"));
			};
			// Joins every Rewards row as id:coins with SQLite's default comma, as in "1:50,2:60".
			Func<object> rows = () => Tallador.Instance.ExecuteScalarSync("SELECT group_concat(id || ':' || coins) FROM Rewards");

			// lastUpdated stays at 100, so coins stays 5 although the server now says 7, while
			// Rewards version 2 is written with two rows.
			fetch("{'lastUpdated':'100','data':{'g':{'c':{'name':'coins','value':'7'}}}}", "'version':2,'rows':[{'id':1,'coins':50},{'id':2,'coins':60}]", "5");
			Assert.Equal("1:50,2:60", rows());
			Assert.Equal(2, CockpitPrefs.GetReleaseManagerTableVersion("Rewards"));
			// lastUpdated 200 is newer, so coins becomes 9. Version 3 replaces the rows, and its
			// extra bonus field is readable as a column.
			fetch("{'lastUpdated':'200','data':{'g':{'c':{'name':'coins','value':'9'}}}}", "'version':3,'rows':[{'id':4,'coins':70,'bonus':5}]", "9");
			Assert.Equal("4:70", rows());
			Assert.Equal("5", Tallador.Instance.ExecuteScalarSync("SELECT bonus FROM Rewards").ToString());
			Assert.Equal(3, CockpitPrefs.GetReleaseManagerTableVersion("Rewards"));
			// A version of 'x' leaves the stored version at 3, while the newer parameters still
			// give 11.
			fetch("{'lastUpdated':'300','data':{'g':{'c':{'name':'coins','value':'11'}}}}", "'version':'x'", "11");
			Assert.Equal(3, CockpitPrefs.GetReleaseManagerTableVersion("Rewards"));
			// An unreadable lastUpdated keeps coins at 11, yet Rewards version 4 is still stored.
			fetch("{'lastUpdated':'soon'}", "'version':4,'rows':[{'id':5,'coins':80}]", "11");
			Assert.Equal("5:80", rows());
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		/// <summary>
		/// Loading is made to end by its timeout before any answer arrives. The assertions after
		/// the lock check that the late answers are still stored and that their Finished runs
		/// sign-in a second time.
		/// </summary>
		[Fact]
		public void AfterATimeoutFinishTheLateAnswersStillStoreTheGameParametersAndFinish() => Isolated.Run(() =>
		{
			var data = JObject.Parse("{'parameters':{'inGameParameters':{'lastUpdated':'100','data':{'g':{'c':{'name':'coins','value':'5'}}}},'releaseManagers':{'elements':[{'name':'Rewards','version':1,'rows':[{'id':1,'coins':50}]}]}}}");
			var server = new CockpitServer.Server(CockpitServer.Server.FreePort(), data);
			bool? back = null;
			// Records the flag the event carries, and null means it has not fired yet.
			Cockpit.BecameActiveAfterBackgroundEvent += b => back = b;
			// Holding the server's lock holds its answers while frames of a second run loading to the controller's timeout.
			lock (server)
			{
				// Returns true although no answer can arrive, so loading reached gameScene through
				// its timeout.
				Assert.True(Play.Start(server, () => Engine.RunFrame(1f)));
				// Coming back before the start has its user refetches nothing yet.
				Engine.SetFocus(false);
				Engine.SetFocus(true);
				// false is reported here, as in any return that did not follow going out for
				// actions.
				Assert.True(Play.Until(() => back == false, 5f));
			}
			// One sign-in so far, from the finish the timeout forced.
			Assert.Equal(1, SignIn.Attempts);
			GameServicesPrefs.DidFirstLogin = false; // the late Finished signs in again
			Assert.True(Play.Until(() => SignIn.Attempts == 2));
			// The late parameters and the Rewards row are stored even though loading had already
			// finished.
			Assert.Equal("5", InGameParameters.GetParam("coins"));
			Assert.Equal("1:50", Tallador.Instance.ExecuteScalarSync("SELECT id || ':' || coins FROM Rewards"));
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		/// <summary>
		/// In the first run, collecting the gift from the game-over strips sets WentOutForActions.
		/// Leaving then schedules the gift notice. Returning reports true, clears the flag, cancels
		/// the notice once and does not refetch. A plain leave and return after that reports false
		/// and fetches the parameters a second time. The second run shows loading held while focus
		/// is away.
		/// </summary>
		[Fact]
		public void LeavingSchedulesNoticesAndHoldsLoadingReturningCancelsThemAndRefetchesUnlessBackFromActions()
		{
			Isolated.Run(() =>
			{
				var server = new CockpitServer.Server(CockpitServer.Server.FreePort());
				Assert.True(Play.Start(server));
				bool? back = null;
				Cockpit.BecameActiveAfterBackgroundEvent += b => back = b;
				// 25 seconds lets the first run reach game over and its strips.
				Play.Seconds(25);
				Assert.True(Engine.Click("Strip3"));
				Play.Seconds(1);
				Assert.True(Engine.Click("GiftButton"));
				Play.Seconds(5);
				Assert.True(Cockpit.WentOutForActions());
				Engine.SetFocus(false);
				// Scheduled notices are recorded as "title|body".
				Assert.Contains(DeviceServices.ScheduledNotifications, n => n.StartsWith("Free gift|Your free gift is ready!"));
				Engine.SetFocus(true);
				Assert.True(Play.Until(() => back != null, 5f));
				Assert.True(back);
				Assert.False(Cockpit.WentOutForActions());
				Assert.Empty(DeviceServices.ScheduledNotifications);
				Assert.Equal(1, DeviceServices.CancelledCount);
				Assert.True(GameParameters.Instance(CockpitPrefs.UserId, CockpitPrefs.GameId).Initialized);
				back = null;
				Engine.SetFocus(false);
				Engine.SetFocus(true);
				Assert.True(Play.Until(() => back != null, 5f));
				Assert.False(back);
				// The refetch appears as a second parameters request for this user and game.
				Assert.True(Play.Until(() => Count(server, "GET rest/users/1/games/1/parameters/") == 2, 5f));
				Assert.Empty(Engine.Exceptions);
				server.Stop();
			});
			Isolated.Run(() =>
			{
				var server = new CockpitServer.Server(CockpitServer.Server.FreePort());
				// Set up by hand rather than through Play.Start, so that focus can be lost right
				// after LoadScene.
				Play.NewDevice();
				server.Start();
				CockpitSettings.Instance.localURL = server.Url;
				bool done = false;
				// Subscribed before loading so the flag catches the parameters' first
				// initialization.
				SyncObject<GameParameters>.OnInitialized += () => done = true;
				GameScenes.Register();
				SceneManager.LoadScene("Loading");
				Engine.SetFocus(false);
				Assert.True(Play.Until(() => done, 10f));
				// The text after initialization must stay the same while focus is away.
				string held = GameScenes.LoadingText.text;
				Play.Seconds(2);
				Assert.Equal(held, GameScenes.LoadingText.text);
				Assert.Equal("Loading", SceneManager.GetActiveScene().name);
				Engine.SetFocus(true);
				Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "gameScene", 5f));
				// Regaining focus lets loading run to its end.
				Assert.Equal("100%", GameScenes.LoadingText.text);
				server.Stop();
			});
		}

		/// <summary>
		/// Two launches on one server. Buying in the first hides the banner. The second makes no ad
		/// requests and no promotions request, while the parameters are fetched on both launches.
		/// </summary>
		[Fact]
		public void AdsFreeHidesTheBannerAndTheNextStartSkipsAdsAndTheUpdater()
		{
			var server = Outside();
			Isolated.Run(() =>
			{
				Launch();
				Assert.Equal(new[] { "banner:show", "interstitial:L" }, AdNetwork.Requests);
				Play.Seconds(25);
				StoreBilling.AnswersPaid = true;
				Assert.True(Engine.Click("Strip4"));
				Assert.True(Play.Until(() => Cockpit.AdsFree, 5f));
				Assert.False(AdNetwork.BannerVisible);
				Assert.Equal("banner:hide", AdNetwork.Requests.Last());
				Assert.Empty(Engine.Exceptions);
			});
			// Read after the run, the promotions were fetched once.
			Assert.Equal(1, Count(server, "GET rest/users/1/games/1/promotions/"));
			Isolated.Run(() =>
			{
				Launch();
				Assert.Empty(AdNetwork.Requests);
				Assert.Empty(Engine.Exceptions);
			});
			Assert.Equal(1, Count(server, "GET rest/users/1/games/1/promotions/"));
			// Unlike promotions, the parameters are fetched once per launch.
			Assert.Equal(2, Count(server, "GET rest/users/1/games/1/parameters/"));
			server.Stop();
		}

		/// <summary>
		/// Three starts where the server can't help: no server, one that never answers, and Cockpit
		/// switched off. Each still reaches 100%.
		/// </summary>
		[Fact]
		public void WithoutServerOrCockpitStartUpEndsAtHundred()
		{
			Isolated.Run(() =>
			{
				Assert.True(Play.Start(null));
				// Without a server, the start finishes before the 30-second timeout.
				Assert.True(Time.time < 30f);
				Assert.Equal("100%", GameScenes.LoadingText.text);
				Assert.Empty(Engine.Exceptions);
			});
			// A server that takes the connection and never answers: the 30-second timeout finishes loading.
			Isolated.Run(() =>
			{
				// Port 0 lets the system pick a free port, read back from LocalEndpoint. The
				// listener accepts connections, but the test never reads or answers them.
				var silent = new TcpListener(IPAddress.Loopback, 0);
				silent.Start();
				Play.NewDevice();
				CockpitSettings.Instance.localURL = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
				GameScenes.Register();
				SceneManager.LoadScene("Loading");
				// At 29 seconds loading is still waiting, and by 31 the timeout has moved on to
				// gameScene.
				Play.Seconds(29);
				Assert.Equal("Loading", SceneManager.GetActiveScene().name);
				Play.Seconds(2);
				Assert.Equal("gameScene", SceneManager.GetActiveScene().name);
				Assert.Equal("100%", GameScenes.LoadingText.text);
				silent.Stop();
			});
			Isolated.Run(() =>
			{
				var server = new CockpitServer.Server(CockpitServer.Server.FreePort());
				// Disabled before the start, Cockpit sends nothing, as the empty request log
				// shows, yet the interstitial is still requested.
				CockpitSettings.Instance.Enabled = false;
				Assert.True(Play.Start(server));
				Assert.Equal("100%", GameScenes.LoadingText.text);
				Assert.Empty(server.Requests);
				Assert.Contains("interstitial:L", AdNetwork.Requests);
				Assert.Empty(Engine.Exceptions);
				server.Stop();
			});
		}
	}
}
