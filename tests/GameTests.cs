using Math = System.Math;
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAExtendedPlayerPrefs;
using QUADETRA.QUADETRAGifts;
using QUADETRA.QUADETRAUtils;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The game's jobs through the host's scene: a run and its game over, the promo strips, the prize machine, the free gift, local prices.</summary>
	public class GameTests
	{
		/// <summary>
		/// Pref key holding the first gift's last collection time in Unix seconds.
		/// StripsFillInTheirOrderFromTheGameState writes to it to set the countdown.
		/// </summary>
		static readonly string GiftKey = "GiftManager.LastCollected." + (GiftsIdentifiers)0;

		static CockpitServer.Server Start()
		{
			var server = new CockpitServer.Server(CockpitServer.Server.FreePort());
			Assert.True(Play.Start(server));
			// Seeded after the start, so only the random draws from here on are fixed.
			UnityEngine.Random.InitState(7);
			return server;
		}

		static GameManager Game => SingletonGO<GameManager>.Instance;
		static SSManager Store => SingletonGO<SSManager>.Instance;
		/// <summary>
		/// True when GameObject.Find locates an object by this name.
		/// </summary>
		static bool On(string name) => GameObject.Find(name) != null;

		// Runs frames until the run crashes and the game-over screen is up.
		static void UntilOver()
		{
			// The 1500-frame cap makes a run that never ends fail the assert instead of looping.
			for (int i = 0; i < 1500 && !On("Gameover"); i++)
				Engine.RunFrame();
			Assert.True(On("Gameover"));
		}

		/// <summary>
		/// Slots run from 1 to 4, and the label is the Text on the strip's child named Text.
		/// </summary>
		static string Strip(int slot) => On("Strip" + slot) ? GameObject.Find("Strip" + slot).transform.FindChild("Text").GetComponent<Text>().text : null;

		static void Click(string name)
		{
			// Engine.Click gives false when the object can't be clicked, and the message names it.
			Assert.True(Engine.Click(name), "cannot click " + name);
			Engine.RunFrame();
		}

		static void Key(KeyCode key)
		{
			Input.PressKey(key);
			Engine.RunFrame();
		}

		[Fact]
		public void ARunCrashesIntoGameOverAndPlayOrEscapeStartsTheNext() => Isolated.Run(() =>
		{
			var server = Start();
			Assert.Equal(GameManager.GameTheme.Snow, Game.GetTheme());
			Assert.Equal("cliff_Snow plane_Snow coin_Snow", Game.cliffRenderer.material.name + " " + Game.planeRenderer.material.name + " " + Game.coinRenderer.material.name);
			Assert.Equal(new Color32(208, 208, 208, 255), (Color32)Game.sceneLight.color);
			Assert.Equal(1.2f, Game.sceneLight.intensity);
			Assert.True(On("SnowWeather") && On("SnowBuffer") && !On("DesertWeather"));
			// The snow buffer is gone after 2.5 seconds while the snow weather stays.
			Play.Seconds(2.5f);
			Assert.False(On("SnowBuffer"));

			UntilOver();
			int best = GamePrefs.GetBest();
			Assert.Equal(best.ToString(), Play.Text("Score"));
			// Coins are the best divided by 15 in integer division, so a best of 100 gives 6.
			Assert.Equal(best / 15, GamePrefs.GetCoins());
			Assert.True(Game.newBest && On("NewRecordBanner"));
			// A second later the game-over layout has settled: a 300-high strip, a font size of
			// 200 for the score, and the four buttons at y = -1000.
			Play.Seconds(1f);
			Assert.Equal(300f, Game.GameUIScript.strip.sizeDelta.y);
			Assert.Equal(200, Game.GameUIScript.currScoreText.fontSize);
			Assert.Equal(best.ToString(), Play.Text("Best"));
			foreach (string button in new[] { "PlayButton", "LeaderboardButton", "ShareButton", "SettingsButton" })
				Assert.Equal(-1000f, GameObject.Find(button).transform.localPosition.y);
			Assert.Equal("NEW RECORD! SHARE IT", Strip(1));

			// Play starts a new run: the game-over screen and strips go, the score resets, and the
			// strip returns to 200.
			Click("PlayButton");
			Assert.False(On("Gameover") || On("Strip1"));
			Assert.Equal("0", Play.Text("Score"));
			Assert.Equal(best.ToString(), Play.Text("Best"));
			Assert.Equal(200f, Game.GameUIScript.strip.sizeDelta.y);
			UntilOver();
			// Best is now the larger of the old best and the second run's score.
			Assert.Equal(Math.Max(best, int.Parse(Play.Text("Score"))), GamePrefs.GetBest());
			// Escape at game over also starts the next run.
			Key(KeyCode.Escape);
			Assert.False(On("Gameover"));
			Assert.Equal("0", Play.Text("Score"));
			// Owning the double-coins character (skinIndex 29) makes each coin two.
			Store.UnlockSkin(Store.skinsOrder.FindIndex(s => s.skinInfo.skinIndex == 29));
			int coins = GamePrefs.GetCoins();
			Play.Seconds(1.6f);
			Assert.Equal(coins + 2, GamePrefs.GetCoins());
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		[Fact]
		public void StripsFollowAGameOverAndEachClickDoesItsAction() => Isolated.Run(() =>
		{
			var server = Start();
			// A loaded rewarded video puts the watch-a-video strip in slot 4.
			AdNetwork.RewardedVideoLoaded = true;
			UntilOver();
			int coins = GamePrefs.GetCoins();
			Play.Seconds(1f);
			// Slot 2 counts down to 500 from the coins at game over, so 20 coins give "480 COINS
			// TO GO".
			Assert.Equal(new[] { "NEW RECORD! SHARE IT", (500 - coins) + " COINS TO GO", "FREE GIFT READY!", "WATCH A VIDEO, EARN COINS" },
				new[] { Strip(1), Strip(2), Strip(3), Strip(4) });

			Click("Strip1");
			// Sharing sends exactly one text, built on the best score.
			Assert.StartsWith("OMG! I just sled " + GamePrefs.GetBest() + "m! #", Assert.Single(DeviceServices.Shared));
			Click("Strip2");
			Click("Strip4");
			// A second after slot 4 is clicked, 100 coins are added and the label changes to
			// match.
			Play.Seconds(1f);
			Assert.Equal(coins + 100, GamePrefs.GetCoins());
			Assert.Equal("100 COINS EARNED", Strip(4));
			Assert.Equal((coins + 100).ToString(), Play.Text("Coins"));
			// None of the clicks so far opened the prize machine or the gift, and slot 3 opens the
			// gift.
			Assert.False(On("PrizeMachine") || On("Gift"));
			Click("Strip3");
			Assert.True(On("GiftButton"));
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		// New record only on a new best; win-a-prize from 500 coins; the gift countdown turning into gift-ready;
		// rate the game on every fifth game over until clicked; the character offer until its character is owned.
		[Fact]
		public void StripsFillInTheirOrderFromTheGameState() => Isolated.Run(() =>
		{
			var server = Start();
			// A best of 100000 can't be beaten, so there is no new-record strip. A rate counter of
			// 3 puts the rate strip on the second game over below.
			GamePrefs.SetBest(100000);
			GamePrefs.SetRateUsCounter(3);
			// The last collection is set to 6 hours minus 2 seconds ago, leaving 2 seconds of the
			// 6-hour countdown. Slot 2 therefore reads "FREE GIFT IN 00:0…" and turns ready within
			// the 5-second wait.
			ExtendedPlayerPrefs.SetLong(GiftKey, System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 6 * 3600 + 2);
			UntilOver();
			// Set after the game over, before ExitFromGift. A second later slot 1 reads "1 COIN TO
			// GO" from the 499 coins.
			GamePrefs.SetCoins(499);
			StripManager.Instance.ExitFromGift();
			Play.Seconds(1f);
			Assert.False(Game.newBest);
			Assert.Equal("1 COIN TO GO", Strip(1));
			Assert.StartsWith("FREE GIFT IN 00:0", Strip(2));
			Assert.Equal("CHICKEN", Strip(3));
			Assert.True(Play.Until(() => Strip(2) == "FREE GIFT READY!", 5f));

			Click("PlayButton");
			UntilOver();
			Play.Seconds(1f);
			Assert.Equal("LOVE IT? RATE US!", Strip(3));
			// The click opens the store URL and ends the rate strip. With the counter at 9 and 500
			// coins, the next game over shows win-a-prize, the gift and the offer, and no slot 4.
			Click("Strip3");
			Assert.Equal(StoreURL.GetStoreURL(), Assert.Single(Application.OpenedUrls));
			GamePrefs.SetCoins(500);
			GamePrefs.SetRateUsCounter(9);
			Click("PlayButton");
			UntilOver();
			Play.Seconds(1f);
			Assert.Equal(new[] { "WIN A PRIZE!", "FREE GIFT READY!", "CHICKEN", null }, new[] { Strip(1), Strip(2), Strip(3), Strip(4) });
			// With no local price set, the offer shows the default $0.99.
			Assert.Equal("$0.99", GameObject.Find("Strip3").transform.FindChild("IAPButton").FindChild("Text").GetComponent<Text>().text);
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		[Fact]
		public void TheCharacterOfferUnlocksItsCharacterOnlyWhenPaid() => Isolated.Run(() =>
		{
			var server = Start();
			UntilOver();
			Play.Seconds(1f);
			Assert.Equal("CHICKEN", Strip(4));
			// Not paid yet: the purchase is requested and recorded by product id, but it unlocks
			// nothing and the offer stays.
			Click("Strip4");
			Play.Seconds(0.5f);
			Assert.Equal("com.sledrun.chicken", Assert.Single(StoreBilling.Purchases));
			Assert.False(Store.IsSkinOwned(3));
			Assert.Equal("CHICKEN", Strip(4));
			Assert.False(Cockpit.AdsFree);

			// Once paid, skin 3 is owned, active skin index 19 is set, and AdsFree turns on with
			// the same purchase.
			StoreBilling.AnswersPaid = true;
			Click("Strip4");
			Play.Seconds(0.5f);
			Assert.True(Store.IsSkinOwned(3));
			Assert.Equal(19, Store.GetActiveSkinIndex());
			Assert.True(Cockpit.AdsFree);
			Assert.Equal("THANK YOU!", Strip(4));
			Assert.False(On("PleaseWait"));

			// The next run uses the chicken, and once owned the offer is no longer shown.
			Click("PlayButton");
			Assert.True(On("Chicken"));
			UntilOver();
			Play.Seconds(1f);
			Assert.DoesNotContain("CHICKEN", Engine.Show());
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		[Fact]
		public void ThePrizeMachineTakes500CoinsAndAwardsTheNextPrizeOfItsSequence() => Isolated.Run(() =>
		{
			var server = Start();
			UntilOver();
			// 1000 coins pay for two draws of 500.
			GamePrefs.SetCoins(1000);
			StripManager.Instance.ExitFromGift();
			Play.Seconds(1f);
			Assert.Equal("WIN A PRIZE!", Strip(2));
			Click("Strip2");
			// The machine replaces the game UI and the weather.
			Assert.False(On("GameUI") || On("SnowWeather"));
			Click("RaffleButton");
			Assert.Equal(500, GamePrefs.GetCoins());
			Assert.Equal("500", Play.Text("PrizeCoins"));
			// Escape during the draw leaves the machine open, with no exit button yet.
			Key(KeyCode.Escape);
			Assert.True(On("PrizeMachine") && !On("PrizeExitButton"));
			Play.Seconds(5f);
			// Slot 1 is a new world: the opener of a locked theme, its theme unlocked.
			Assert.Equal(1, GamePrefs.GetCurrentPrizeSeqIndex());
			PrizeCharacter first = PrizeMachineManager.Instance.GetCurrPrize();
			Assert.True(first.themeOpener && first.theme != GameManager.GameTheme.Snow);
			Assert.Contains(first.theme.ToString(), GamePrefs.GetUnlockedThemes());
			// storeIndex counts from 1 and positions in skinsOrder from 0, hence the -1.
			Assert.True(Store.IsSkinOwned(first.storeIndex - 1));
			// The title is the prize identifier with spaces added.
			Assert.Equal(AddSpaceToString.AddSpacesToSentence(first.identifier.ToString(), true), Play.Text("PrizeTitle"));
			Assert.Equal("Common", Play.Text("PrizeRarity"));
			Assert.Equal("NEW!", Play.Text("PrizeNewOrOwned"));

			Key(KeyCode.Escape);
			// Escape after the draw closes the machine back to game over, where the prize strip
			// returns.
			Assert.False(On("PrizeMachine"));
			Assert.True(On("Gameover") && On("GameUI"));
			Assert.Equal("WIN A PRIZE!", Strip(2));
			Click("Strip2");
			Click("RaffleButton");
			Play.Seconds(5f);
			// Slot 2 is a new character of an unlocked theme; 0 coins left grey out try-again.
			PrizeCharacter second = PrizeMachineManager.Instance.GetCurrPrize();
			Assert.True(!second.themeOpener && GamePrefs.GetUnlockedThemes().Contains(second.theme.ToString()));
			Assert.Equal("NEW!", Play.Text("PrizeNewOrOwned"));
			Assert.False(Engine.Click("TryAgainButton"));
			Click("PrizePlayButton");
			Play.Seconds(0.5f);
			// Playing the prize makes its skin active and starts a run with its character, with 0
			// coins left.
			Assert.Equal(Store.skinsOrder[second.storeIndex - 1].skinInfo.skinIndex, Store.GetActiveSkinIndex());
			Assert.True(On(second.identifier.ToString()));
			Assert.False(On("PrizeMachine") || On("Gameover"));
			Assert.Equal("0", Play.Text("Coins"));
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		// With 500 coins left and skins to win, try-again draws again; a prize already owned says so and
		// unlocks nothing; with every skin owned try-again stays grey.
		[Fact]
		public void TryAgainNeeds500CoinsAndSkinsLeft() => Isolated.Run(() =>
		{
			var server = Start();
			UntilOver();
			GamePrefs.SetCoins(1000);
			// The prize sequence is set to index 26.
			GamePrefs.SetCurrentPrizeSeqIndex(26);
			StripManager.Instance.ExitFromGift();
			Click("Strip2");
			Click("RaffleButton");
			Play.Seconds(5f);
			// After the first draw 500 coins are left and skins remain, so try-again shows its
			// active sprite and leads back to the raffle button.
			Assert.Equal("btn_try_again", GameObject.Find("TryAgainButton").GetComponent<Image>().sprite.name);
			Click("TryAgainButton");
			Assert.True(On("RaffleButton"));
			Assert.DoesNotContain("PrizeTitle", Engine.Show());
			// Every position of skinsOrder is unlocked, so all skins are owned, and coins are
			// reset to 1000 for one more draw.
			for (int i = 0; i < Store.skinsOrder.Count; i++)
				Store.UnlockSkin(i);
			GamePrefs.SetCoins(1000);
			Click("RaffleButton");
			Play.Seconds(5f);
			// With every skin owned, the draw leaves the index at 26, reports the prize as already
			// owned, and still costs 500.
			Assert.Equal(26, GamePrefs.GetCurrentPrizeSeqIndex());
			Assert.Equal("TRY AGAIN", Play.Text("PrizeNewOrOwned"));
			Assert.False(PrizeMachineManager.Instance.IsCurrPrizeNew());
			Assert.Equal(500, GamePrefs.GetCoins());
			// Try-again refuses clicks now, so the exit button leads back to game over.
			Assert.False(Engine.Click("TryAgainButton"));
			Click("PrizeExitButton");
			Assert.True(On("Gameover"));
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		[Fact]
		public void TheFreeGiftGrantsRoundedCoinsAndStartsTheCountdown() => Isolated.Run(() =>
		{
			var server = Start();
			UntilOver();
			int coins = GamePrefs.GetCoins();
			Play.Seconds(1f);
			Click("Strip3");
			Assert.True(On("Gift") && !On("GameUI") && !On("PlayButton"));
			// GiftCoins starts at the coins from game over.
			Assert.Equal(coins.ToString(), Play.Text("GiftCoins"));
			Click("GiftButton");
			Assert.False(On("GiftButton"));
			// Once collected, neither the gift strip nor the button answers clicks.
			Assert.False(Engine.Click("Strip3") || Engine.Click("GiftButton"));
			Play.Seconds(1.75f);
			int gift = GamePrefs.GetCoins() - coins;
			Assert.Equal("+" + gift, Play.Text("GiftEarnedCoins"));
			// The gift is a multiple of 10 from 540 to 620, and the failure message shows the
			// actual value.
			Assert.True(gift % 10 == 0 && gift >= 540 && gift <= 620, gift.ToString());
			Assert.Equal((coins + gift).ToString(), Play.Text("GiftCoins"));
			Assert.True(On("EarnCoin1"));
			// The gift sequence moves from 0 to 1.
			Assert.Equal(1, GamePrefs.GetCurrentGiftSeqIndex());
			Play.Seconds(2.5f);
			Assert.False(On("Gift") || On("EarnCoin1"));
			Assert.True(On("Gameover") && On("GameUI"));
			Assert.False(GiftsFactory.GetGiftManager((GiftsIdentifiers)0).IsGiftReady());
			// A fresh 6-hour countdown, and the pattern admits 06:00:00 down to 05:59:50.
			Assert.Matches("^FREE GIFT IN (06:00:00|05:59:5[0-9])$", Strip(3));
			Assert.Equal("WIN A PRIZE!", Strip(2));
			// Leaving schedules one notice under the gift's title.
			Engine.SetFocus(false);
			Assert.StartsWith(GiftLocalNotificationExtension.NotificationTitle + "|", Assert.Single(DeviceServices.ScheduledNotifications));
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});

		// From the fourth gift on, 280 to 359 before rounding.
		[Fact]
		public void LaterGiftsAreSmaller() => Isolated.Run(() =>
		{
			var server = Start();
			UntilOver();
			// Index 3 is the fourth gift.
			GamePrefs.SetCurrentGiftSeqIndex(3);
			int coins = GamePrefs.GetCoins();
			Click("Strip3");
			Click("GiftButton");
			Play.Seconds(2f);
			int gift = GamePrefs.GetCoins() - coins;
			// 360 is admitted because rounding can lift values up to 359 to it.
			Assert.True(gift % 10 == 0 && gift >= 280 && gift <= 360, gift.ToString());
			// The index stays at 3 after this gift.
			Assert.Equal(3, GamePrefs.GetCurrentGiftSeqIndex());
			server.Stop();
		});

		// The store's price replaces the default of its own product only, in the store and on the offer.
		[Fact]
		public void LocalPricesReplaceTheDefaultsOfTheirProducts() => Isolated.Run(() =>
		{
			// Only prices set before the start are used, and the ones set after it (9,99 € for the
			// chicken, a price for the pig) are not shown.
			StoreBilling.Prices["com.sledrun.chicken"] = "1,09 €";
			StoreBilling.Prices["com.sledrun.cyclopbot"] = "$2.49";
			var server = Start();
			StoreBilling.Prices["com.sledrun.chicken"] = "9,99 €";
			StoreBilling.Prices["com.sledrun.poolpartypig"] = "2,29 €";
			UntilOver();
			Play.Seconds(1f);
			Assert.Equal("1,09 €", GameObject.Find("Strip4").transform.FindChild("IAPButton").FindChild("Text").GetComponent<Text>().text);
			Click("StoreButton");
			// The offered character's store entry, found through the strip's index into
			// skinsOrder.
			SSSkin offered = Store.skinsOrder[StripManager.Instance.GetStripCharacter().characterStripIndex];
			Assert.Equal("Chicken 1,09 €", offered.skinInfo.title.text + " " + offered.priceString);
			foreach (SSSkin skin in Store.skinsOrder)
				if (skin != offered)
					Assert.True(skin.priceString == "" || skin.priceString.StartsWith("$") || int.TryParse(skin.priceString, out _), skin.priceString);
			Store.SetSkinInformation(23);
			Assert.Equal("Cyclop Bot $2.49", Play.Text("StoreSkinTitle") + " " + Play.Text("StoreBuyPrice"));
			// The pig's price was set after the start, so it keeps the default $1.99.
			Assert.Equal("$1.99", Store.skinsOrder.Find(s => s.skinInfo.title.text == "Pool Party Pig").priceString);
			Assert.Empty(Engine.Exceptions);
			server.Stop();
		});
	}
}
