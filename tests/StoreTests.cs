/*
 * Drives the skin store and settings screen by clicks, arrow presses and key presses once a run
 * has ended, checking titles, prices, owned counts, coins, sound and shared texts. Each test boots
 * the game in its own load context. A test that checks what survives a restart runs two contexts:
 * Quit stores the device folder in AppContext data and saves prefs, and Restart boots again on
 * that folder. After each action the helpers run simulated seconds so the screens react before the
 * next assertion.
 */
using System;
using System.IO;
using DG.Tweening;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAUtils;
using StandIns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The skin store and the settings screen, used as a player does from the game-over screen.</summary>
	public class StoreTests
	{
		// Store positions in GameScenes: 0 Sled Kid, 1 Random, 2 Man In A Box (IAP), 4 Whale Sailor (400 coins),
		// 5 Panda (500 coins), 23 Cyclop Bot (IAP), 33 Pool Party Pig, then two coming-soon skins.
		const string Device = "store-tests-device";

		/// <summary>
		/// True when Find returns an object of that name, which tells the tests which screens and
		/// buttons are showing.
		/// </summary>
		static bool On(string name) => GameObject.Find(name) != null;

		static SSManager Store => SingletonGO<SSManager>.Instance;

		/// <summary>
		/// Lets the run go on for up to 40 simulated seconds, one at a time, until Gameover
		/// appears, then one more second before the play button must show.
		/// </summary>
		static void ToGameOver()
		{
			for (int i = 0; i < 40 && !On("Gameover"); i++)
				Play.Seconds(1);
			Play.Seconds(1);
			Assert.True(On("PlayButton"));
		}

		static void OpenStore()
		{
			Assert.True(Engine.Click("StoreButton"));
			Play.Seconds(0.2f);
		}

		static void Arrow(string arrow, int times = 1)
		{
			// Each press is followed by half a second of frames, so it takes effect before the
			// next press or assertion.
			for (int i = 0; i < times; i++)
			{
				Assert.True(Engine.Click(arrow));
				Play.Seconds(0.5f);
			}
		}

		// Starts again on the device folder of the first part of a test (another load context: a new process).
		static void Restart()
		{
			// AppContext lives in the runtime library, which the load context leaves to the
			// default one, so the folder Quit stored in the first context is still there.
			string dir = (string)AppContext.GetData(Device);
			Application.persistentDataPath = Path.Combine(dir, "internal");
			Application.dataPath = Path.Combine(dir, "data");
			CockpitSettings.Instance.localURL = "http://127.0.0.1:" + CockpitServer.Server.FreePort() + "/";
			GameScenes.Register();
			SceneManager.LoadScene("Loading");
			// Scenes are registered again because this new context starts with fresh statics; no
			// server runs behind the free port.
			Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "gameScene", 40f));
		}

		static void Quit()
		{
			// The folder stored is the parent of the internal data folder, the one NewDevice
			// created.
			AppContext.SetData(Device, Path.GetDirectoryName(Application.persistentDataPath));
			PlayerPrefs.Save();
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void StoreOpensFollowsTheCentredSkinAndCloses() => Isolated.Run(() =>
		{
			Assert.True(Play.Start(null));
			ToGameOver();
			// The slider centres the skins on its own place in the canvas; a closed store opens on the active skin.
			Store.SS_SliderInfo.SS_SliderHolder.transform.localPosition = new Vector3(360f, 0f, 0f);
			Store.SS_ForceLastSkin = true;
			OpenStore();
			// An object the slider moves stays at its own x while the skin is centred.
			GameObject priceTag = new GameObject("PriceTag");
			priceTag.transform.localPosition = new Vector3(50f, 0f, 0f);
			priceTag.AddComponent<SSEffectPosition>().SSEffect_MoveAmount = 100f;
			Play.Seconds(0.1f);
			Assert.Equal(50f, priceTag.transform.localPosition.x);
			Assert.False(On("GameUI") || On("Transition") || On("SnowWeather"));
			// One owned skin on a new device, out of the store's total.
			Assert.Equal("1/33", Play.Text("OwnedSkins"));
			Assert.Equal("Sled Kid", Play.Text("StoreSkinTitle"));
			Assert.True(On("StorePlayButton") && On("StoreCameraButton") && !On("StoreBuyButton"));

			// From position 0, two presses pass Random at 1 and reach Man In A Box at 2, an in-app
			// purchase, so the price is in dollars, no coin icon shows and play and camera are
			// hidden.
			Arrow("StoreRightArrow", 2);
			Assert.Equal("Man In A Box", Play.Text("StoreSkinTitle"));
			Assert.Equal("Buy once, ride forever", Play.Text("StoreSkinDescription"));
			Assert.Equal("$0.99", Play.Text("StoreBuyPrice"));
			Assert.False(On("StorePlayButton") || On("StoreCameraButton"));
			Assert.DoesNotContain("StorePriceCoin", Engine.Show());
			// From 2, two presses reach 4, one back gives 3 and one on gives 4, Whale Sailor,
			// whose price shows with the coin icon.
			Arrow("StoreRightArrow", 2);
			Arrow("StoreLeftArrow");
			Arrow("StoreRightArrow");
			Assert.Equal("Whale Sailor", Play.Text("StoreSkinTitle"));
			Assert.Contains("StoreSkinPrice: 400\nStorePriceCoin (coin)", Engine.Show());
			Assert.Equal("400", Play.Text("StoreBuyPrice"));

			// The arrow stops before the coming-soon skins, which can't be played or bought.
			Arrow("StoreRightArrow", 31);
			// From 4, thirty-one presses would go past 33, yet the title stays at Pool Party Pig.
			Assert.Equal("Pool Party Pig", Play.Text("StoreSkinTitle"));
			// Showing position 34 directly brings up its buy button, but clicking it reports
			// false.
			Store.SetSkinInformation(34);
			Assert.True(On("StoreBuyButton"));
			Assert.False(Engine.Click("StoreBuyButton"));
			Store.SS_SliderInfo.SS_SliderHolder.ForceMoveToSkin(35);
			Play.Seconds(0.1f);
			Arrow("StoreRightArrow");
			Assert.Equal("Gold Miner", Play.Text("StoreSkinTitle"));

			// Closing returns to the game-over screen; reopening starts at the skin in play, Sled
			// Kid, not Gold Miner, the last one viewed.
			Assert.True(Engine.Click("StoreCloseButton"));
			Play.Seconds(0.1f);
			Assert.False(On("SkinStore") || On("StoreHolder"));
			Assert.True(On("GameUI") && On("PlayButton"));
			OpenStore();
			Assert.Equal("Sled Kid", Play.Text("StoreSkinTitle"));
			Input.PressKey(KeyCode.Escape);
			Play.Seconds(0.1f);
			Assert.False(On("SkinStore"));
			Assert.Empty(Engine.Exceptions);
		});

		[Fact]
		public void CoinSkinIsPaidInCoinsElseTheLockShakesAndStaysOwnedAfterARestart()
		{
			Isolated.Run(() =>
			{
				Assert.True(Play.Start(null));
				ToGameOver();
				// 450 coins cover Whale Sailor at 400 but not Panda at 500: the purchase leaves
				// 450 − 400 = 50.
				GamePrefs.SetCoins(450);
				OpenStore();
				Arrow("StoreRightArrow", 4);
				Assert.True(GameObject.Find("WhaleSailorLock").GetComponent<Image>().enabled);
				Assert.True(Engine.Click("StoreBuyButton"));
				Play.Seconds(0.5f);
				Assert.Equal(50, GamePrefs.GetCoins());
				Assert.Equal("2/33", Play.Text("OwnedSkins"));
				Assert.True(On("StorePlayButton") && !On("StoreBuyButton"));
				Assert.False(GameObject.Find("WhaleSailorLock").GetComponent<Image>().enabled);

				Arrow("StoreRightArrow");
				// One more press centres Panda at 5; with only 50 coins its buy click tweens the
				// lock, tints it red and takes nothing.
				Image pandaLock = GameObject.Find("PandaLock").GetComponent<Image>();
				Assert.True(Engine.Click("StoreBuyButton"));
				Assert.True(DOTween.IsTweening(pandaLock.transform));
				Assert.Equal(Color.red, pandaLock.color);
				Assert.Equal(50, GamePrefs.GetCoins());
				Assert.True(On("StoreBuyButton"));

				// Play equips the centred skin, closes the store and starts a run after the fade.
				Arrow("StoreLeftArrow");
				Assert.True(Engine.Click("StorePlayButton"));
				Assert.False(On("SkinStore"));
				Play.Seconds(1);
				Assert.Equal("Whale Sailor", SingletonGO<GameManager>.Instance.PlayerManagerScript.GetPlayerName());
				Assert.True(On("GameUI") && !On("Gameover"));
				Quit();
			});
			Isolated.Run(() =>
			{
				// A new context on the same folder: the equipped skin and owned count come back.
				Restart();
				Assert.Equal("Whale Sailor", SingletonGO<GameManager>.Instance.PlayerManagerScript.GetPlayerName());
				ToGameOver();
				OpenStore();
				Assert.Equal("2/33", Play.Text("OwnedSkins"));
				Arrow("StoreRightArrow", 4);
				Assert.True(On("StorePlayButton") && !On("StoreBuyButton"));
				Assert.Empty(Engine.Exceptions);
			});
		}

		[Fact]
		public void IapSkinUnlocksOnlyWhenTheStoreAnswersPaid() => Isolated.Run(() =>
		{
			Assert.True(Play.Start(null));
			ToGameOver();
			OpenStore();
			Arrow("StoreRightArrow", 2);
			// The buy records exactly one request, the identifier mapped to Man In A Box, and
			// shows the wait text at once.
			Assert.True(Engine.Click("StoreBuyButton"));
			Assert.True(On("PleaseWaitText"));
			Assert.Equal(new[] { IAPAndroidProductIdDict.ProductEnumToProductId[IAPProductEnum.ManInABox] }, StoreBilling.Purchases);
			// Billing hasn't been told to answer paid, so a tenth of a second later the wait text
			// is gone, the skin stays locked and ads stay on.
			Play.Seconds(0.1f);
			Assert.False(On("PleaseWaitText"));
			Assert.True(On("StoreBuyButton") && !On("StorePlayButton"));
			Assert.Equal("1/33", Play.Text("OwnedSkins"));
			Assert.False(Cockpit.AdsFree);

			StoreBilling.AnswersPaid = true;
			// With paid answers, 21 presses from 2 reach Cyclop Bot at 23; its request is the
			// second recorded, and the paid skin also makes the game ads-free.
			Arrow("StoreRightArrow", 21);
			Assert.Equal("Cyclop Bot", Play.Text("StoreSkinTitle"));
			Assert.True(Engine.Click("StoreBuyButton"));
			Play.Seconds(0.1f);
			Assert.Equal(IAPAndroidProductIdDict.ProductEnumToProductId[IAPProductEnum.CyclopBot], StoreBilling.Purchases[1]);
			Assert.False(On("PleaseWaitText"));
			Assert.True(On("StorePlayButton"));
			Assert.Equal("2/33", Play.Text("OwnedSkins"));
			Assert.True(Cockpit.AdsFree);

			// The random item plays one of the owned skins.
			Arrow("StoreLeftArrow", 22);
			// Twenty-two presses back from 23 reach Random at 1.
			Assert.Equal("Random", Play.Text("StoreSkinTitle"));
			Assert.True(Engine.Click("StorePlayButton"));
			Assert.False(On("SkinStore"));
			Play.Seconds(0.5f);
			Assert.Contains(SingletonGO<GameManager>.Instance.PlayerManagerScript.GetPlayerName(), new[] { "Sled Kid", "Cyclop Bot" });
			Assert.Empty(Engine.Exceptions);
		});

		[Fact]
		public void RestoreFindsAPaidPurchaseAndMakesTheGameAdsFreeAgain() => Isolated.Run(() =>
		{
			Assert.True(Play.Start(null));
			ToGameOver();
			// Buying with paid answers turns ads off; clearing the ads-free pref afterwards lets
			// the restore be seen turning them off again.
			StoreBilling.AnswersPaid = true;
			OpenStore();
			Arrow("StoreRightArrow", 2);
			Assert.True(Engine.Click("StoreBuyButton"));
			Play.Seconds(0.1f);
			Assert.True(Cockpit.AdsFree);
			CockpitPrefs.AdsFree = false;
			Assert.True(Engine.Click("StoreCloseButton"));
			Assert.True(Engine.Click("SettingsButton"));
			Assert.True(Engine.Click("RestoreButton"));
			Assert.True(CockpitPrefs.RestoredIAP);
			Assert.True(Cockpit.AdsFree);
			Assert.Empty(Engine.Exceptions);
		});

		[Fact]
		public void SettingsOpenToggleSoundForTheNextStartAndClose()
		{
			Isolated.Run(() =>
			{
				Assert.True(Play.Start(null));
				ToGameOver();
				Assert.True(Engine.Click("SettingsButton"));
				Assert.True(On("Settings"));
				Assert.False(On("GameUI") || On("Gameover"));
				Play.Seconds(0.1f);
				// Show's output names the sound button's image, which flips from on to off with
				// the click.
				Assert.Contains("SoundButton (sound_on)", Engine.Show());
				Assert.True(Engine.Click("SoundButton"));
				Assert.Contains("SoundButton (sound_off)", Engine.Show());
				Assert.Equal(0f, AudioListener.volume);
				Assert.False(GamePrefs.GetSound());

				Assert.True(Engine.Click("SettingsCloseButton"));
				Assert.False(On("Settings"));
				Assert.True(On("GameUI") && On("Gameover"));
				Assert.True(Engine.Click("SettingsButton"));
				Input.PressKey(KeyCode.Escape);
				Play.Seconds(0.1f);
				Assert.False(On("Settings"));
				Assert.True(On("GameUI") && On("PlayButton"));
				Quit();
			});
			Isolated.Run(() =>
			{
				Restart();
				// Sound starts muted in the new context before settings are opened, so the stored
				// choice is applied at boot.
				Assert.Equal(0f, AudioListener.volume);
				ToGameOver();
				Assert.True(Engine.Click("SettingsButton"));
				Play.Seconds(0.1f);
				Assert.Contains("SoundButton (sound_off)", Engine.Show());
				Assert.True(Engine.Click("SoundButton"));
				Assert.Equal(1f, AudioListener.volume);
				Assert.Empty(Engine.Exceptions);
			});
		}

		[Fact]
		public void SettingsButtonsReachTheirServicesAndNeedTheInternet() => Isolated.Run(() =>
		{
			Assert.True(Play.Start(null));
			ToGameOver();
			Assert.True(Engine.Click("SettingsButton"));
			Play.Seconds(0.1f);
			// The count is taken here rather than assumed zero, so only the button's attempt is
			// measured.
			int signIns = SignIn.Attempts;
			// Without internet the restore opens the no-connection dialog and, once it is
			// dismissed, marks nothing restored.
			Application.internetReachability = NetworkReachability.NotReachable;
			Assert.True(Engine.Click("RestoreButton"));
			Assert.Equal("No Internet Connection", DeviceServices.OpenDialog);
			Assert.True(DeviceServices.PressDialogButton());
			Assert.False(CockpitPrefs.RestoredIAP);

			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.True(Engine.Click("RestoreButton"));
			// With a connection the restore runs, yet ads stay on because nothing was bought.
			Assert.True(CockpitPrefs.RestoredIAP);
			Assert.False(Cockpit.AdsFree);
			Assert.True(Engine.Click("SettingsShareButton"));
			Assert.Equal(new[] { "Let's slide together! #SillySlide" }, DeviceServices.Shared);
			Assert.True(Engine.Click("MoreGamesButton"));
			Assert.Equal(new[] { "https://play.google.com/store/apps/dev?id=DEVELOPER_ID" }, Application.OpenedUrls);
			Assert.True(Engine.Click("SignInButton"));
			Play.Seconds(0.1f);
			Assert.Equal(signIns + 1, SignIn.Attempts);
			Assert.Null(DeviceServices.OpenDialog);
			Assert.Empty(Engine.Exceptions);
		});

		[Fact]
		public void ShareButtonsHandTheirOwnTexts() => Isolated.Run(() =>
		{
			Assert.True(Play.Start(null));
			// The three shares that follow must arrive in this order: game over, store, prize.
			GamePrefs.SetCoins(1000);
			ToGameOver();
			Assert.True(Engine.Click("ShareButton"));
			OpenStore();
			// Two presses and one back centre Random at 1, whose camera button shares its title.
			Arrow("StoreRightArrow", 2);
			Arrow("StoreLeftArrow");
			Assert.True(Engine.Click("StoreCameraButton"));
			Assert.True(Engine.Click("StoreCloseButton"));
			string prize = null;
			// Finds the first of Strip1 to Strip4 whose text reads WIN A PRIZE! and clicks it.
			for (int i = 1; i <= 4 && prize == null; i++)
				if (On("Strip" + i) && GameObject.Find("Strip" + i).GetComponentInChildren<Text>().text == "WIN A PRIZE!")
					prize = "Strip" + i;
			Assert.True(Engine.Click(prize));
			Play.Seconds(1);
			Assert.True(Engine.Click("RaffleButton"));
			// The raffle gets up to 20 simulated seconds before its camera button must show; that
			// share uses the prize's title.
			for (int i = 0; i < 20 && !On("PrizeCameraButton"); i++)
				Play.Seconds(1);
			Assert.True(Engine.Click("PrizeCameraButton"));
			Assert.Equal(new[] { "Sled Kid! #SillySlide", "Random! #SillySlide", Play.Text("PrizeTitle") + "! #SillySlide" }, DeviceServices.Shared);
			Assert.Empty(Engine.Exceptions);
		});
	}
}
