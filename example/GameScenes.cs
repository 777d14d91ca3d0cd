// The game's two scenes, built in code as a Unity scene file would hold them: "Loading" (the loading
// screen) and "gameScene" (every game script on objects, with the fields a scene sets and each Button's
// onClick wired to the method it calls). Art is blank: sprites, textures, clips and materials by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SkinType = SSSkin.SSSkinType;
using Theme = GameManager.GameTheme;
using Rarity = PrizeCharacter.CharacterRarity;

/// <summary>
/// Builds both scenes in code: Register gives SceneManager one builder per scene name, and each
/// builder creates root objects, adds the game's components and fills their fields as a saved scene
/// would. The Skins, Prizes and StripPresets tables drive the store's skin prefabs, the player's
/// character slots, the prize characters and the strip presets, so positions and ids must agree
/// across those uses. All objects come from Make and the helpers after it, which always add a
/// RectTransform. Buttons get their onClick listeners at build time, some through lambdas that read
/// locals filled later. Reflection fills sound clips, theme materials and one private field by
/// name.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// The loading screen's percentage text (the host prints it as it changes).
    /// </summary>
    public static Text LoadingText;

    // The store's skins in store order. The position in this list is what SSManager's price table (store
    // position -> product), the prize characters' storeIndex - 1 and the strip character read; id is the
    // skin's skinIndex, which SSCustomActionButton buys by (skinIndex -> product), the active-skin pref keeps
    // and the player's characters are indexed by: the two tables list the same products in these two orders,
    // the coming-soon skins last (the slider's right arrow and drag stop before the first one). price is coins
    // for a game item, the coins to hold for an achievement, the default local price for an IAP item (shown on
    // the buy button only).
    static readonly (string name, int id, SkinType type, string price)[] Skins =
    {
        ("SledKid", 0, SkinType.DefaultSkin, ""), ("Random", 1, SkinType.RandomGameItem, ""),
        ("ManInABox", 14, SkinType.IAPItem, "$0.99"), ("Chicken", 19, SkinType.IAPItem, "$0.99"),
        ("WhaleSailor", 25, SkinType.GameItem, "400"), ("Panda", 13, SkinType.GameItem, "500"),
        ("PsyFly", 23, SkinType.GameItem, "300"), ("DesertPirate", 12, SkinType.GameItem, "300"),
        ("BlackNinja", 26, SkinType.GameItem, "500"), ("BathtubBob", 7, SkinType.IAPItem, "$0.99"),
        ("GingerCandyman", 24, SkinType.GameItem, "400"), ("Rapper", 30, SkinType.GameItem, "300"),
        ("DoorSlider", 3, SkinType.GameItem, "300"), ("CouchSurfer", 22, SkinType.GameItem, "250"),
        ("Snowman", 8, SkinType.GameItem, "400"), ("SledgeGirl", 4, SkinType.GameItem, "250"),
        ("CamelRider", 15, SkinType.GameItem, "500"), ("Giraffe", 5, SkinType.IAPItem, "$0.99"),
        ("CatOnAPlane", 9, SkinType.IAPItem, "$0.99"), ("RocketFrog", 2, SkinType.GameItem, "300"),
        ("TheKing", 31, SkinType.GameItem, "500"), ("SheRobot", 33, SkinType.AchievementItem, "1000"),
        ("SugarRushGirl", 35, SkinType.GameItem, "400"), ("CyclopBot", 34, SkinType.IAPItem, "$1.99"),
        ("Popcorn", 28, SkinType.GameItem, "250"), ("BullRider", 16, SkinType.GameItem, "300"),
        ("RoadWorker", 10, SkinType.GameItem, "500"), ("PartyBoy", 11, SkinType.GameItem, "500"),
        ("Platypus", 21, SkinType.GameItem, "400"), ("PartyGirl", 32, SkinType.GameItem, "300"),
        ("Confectioner", 27, SkinType.GameItem, "400"), ("Android", 18, SkinType.AchievementItem, "2000"),
        ("HockeyMonkey", 6, SkinType.IAPItem, "$0.99"), ("PoolPartyPig", 20, SkinType.IAPItem, "$1.99"),
        ("GeekySurfer", 17, SkinType.ComingSoon, ""), ("GoldMiner", 29, SkinType.ComingSoon, ""),
    };

    // The prize machine's characters: skin name, theme, rarity, theme opener. Every theme has an opener, a
    // common and a rare one, so each raffle finds a character.
    static readonly (string skin, Theme theme, Rarity rarity, bool opener)[] Prizes =
    {
        ("Snowman", Theme.Snow, Rarity.Common, true), ("SledgeGirl", Theme.Snow, Rarity.Common, false), ("HockeyMonkey", Theme.Snow, Rarity.Rare, false),
        ("CamelRider", Theme.Desert, Rarity.Common, true), ("DesertPirate", Theme.Desert, Rarity.Common, false), ("Giraffe", Theme.Desert, Rarity.Rare, false),
        ("PartyBoy", Theme.Disco, Rarity.Common, true), ("RocketFrog", Theme.Disco, Rarity.Common, false), ("CatOnAPlane", Theme.Disco, Rarity.Rare, false),
        ("Panda", Theme.Candy, Rarity.Common, true), ("DoorSlider", Theme.Candy, Rarity.Common, false), ("ManInABox", Theme.Candy, Rarity.Rare, false),
        ("RoadWorker", Theme.Robot, Rarity.Common, true), ("BullRider", Theme.Robot, Rarity.Common, false), ("BathtubBob", Theme.Robot, Rarity.Rare, false),
    };

    // The strip presets: type, colour, icon, text (CoinsToGo and CoinsEarned put the number before it;
    // GiftIn and CharIAP write their own text).
    static readonly (StripManager.StripType type, Color color, string icon, string text)[] StripPresets =
    {
        (StripManager.StripType.BLUE_CoinsToGo, new Color(0.2f, 0.5f, 1f), "icon_prize_machine", "COINS TO GO"),
        (StripManager.StripType.RED_EarnCoins, new Color(0.9f, 0.2f, 0.2f), "icon_video", "WATCH A VIDEO, EARN COINS"),
        (StripManager.StripType.RED_CoinsEarned, new Color(0.9f, 0.2f, 0.2f), "icon_coins", "COINS EARNED"),
        (StripManager.StripType.BLUE_WinAPrize, new Color(0.2f, 0.5f, 1f), "icon_prize_machine", "WIN A PRIZE!"),
        (StripManager.StripType.PURPLE_NewRecord, new Color(0.6f, 0.2f, 0.8f), "icon_share", "NEW RECORD! SHARE IT"),
        (StripManager.StripType.PURPLE_GiftIn, new Color(0.6f, 0.2f, 0.8f), "icon_gift", ""),
        (StripManager.StripType.ORANGE_RateGame, new Color(1f, 0.6f, 0.1f), "icon_star", "LOVE IT? RATE US!"),
        (StripManager.StripType.PURPLE_GiftReady, new Color(0.6f, 0.2f, 0.8f), "icon_gift", "FREE GIFT READY!"),
        (StripManager.StripType.BLUE_CharIAP, new Color(0.2f, 0.5f, 1f), null, ""),
        (StripManager.StripType.BLUE_ThankYou, new Color(0.2f, 0.5f, 1f), "icon_heart", "THANK YOU!"),
    };

    /// <summary>
    /// Theme's member names in declaration order. BuildTextures joins each one to a part name, so
    /// TexturesManager needs one public field per part and theme; otherwise GetField returns null
    /// and SetValue throws a NullReferenceException.
    /// </summary>
    static readonly string[] ThemeNames = Enum.GetNames(typeof(Theme));

    /// <summary>
    /// Only registers the builders: nothing is created until a scene of that name is loaded, so
    /// Main calls this before its first LoadScene("Loading").
    /// </summary>
    public static void Register()
    {
        SceneManager.RegisterScene("Loading", BuildLoading);
        SceneManager.RegisterScene("gameScene", BuildGame);
    }

    /// <summary>
    /// The Loading component gets its bar and text. The same Text is also kept in the static
    /// LoadingText, so Program can poll the percentage after every frame without looking the object
    /// up.
    /// </summary>
    static void BuildLoading()
    {
        GameObject canvas = Make("LoadingCanvas", null, typeof(Canvas));
        Loading loading = canvas.AddComponent<Loading>();
        loading.loadingBar = Raw("LoadingBar", canvas.transform, "loading_bar", Color.white);
        // Chained assignment: one Text object serves both the Loading component and LoadingText,
        // and it reads "0%" until something changes it.
        loading.loadingText = LoadingText = Label("Loading", canvas.transform, "0%");
    }

    // Roots are made in the order their Awake must run: GameManager (first launch unlocks Snow) before
    // the prize machine (reads the unlocked themes), the camera before the store (reads Camera.main).
    static void BuildGame()
    {
        // These stay null until BuildStore and BuildSettings run further down. The gameover
        // buttons' lambdas capture the variables, not their current values, so a click reads
        // whatever the variables hold by then.
        Settings settings = null;
        SkinStore store = null;

        // Besides being the scene's Camera component, this one is passed straight to BuildStore as
        // the store's camera.
        Camera camera = Make("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        Light sceneLight = Make("Directional Light", null, typeof(Light)).GetComponent<Light>();
        BuildSound();

        // The cliff, plane and coin renderers are children of the GameManager object.
        // BuildTextures, next, makes the per-theme materials under the same three part names.
        GameManager game = Make("GameManager", null).AddComponent<GameManager>();
        game.sceneLight = sceneLight;
        game.cliffRenderer = Make("Cliff", game.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        game.planeRenderer = Make("Plane", game.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        game.coinRenderer = Make("Coin", game.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();

        BuildTextures();
        // One particle effect per theme, each with its own picture name. These five fields are
        // filled by hand, unlike the materials, which are found by reflection.
        WeatherManager weather = Make("Weather", null).AddComponent<WeatherManager>();
        weather.snowWeather = Effect("SnowWeather", weather.transform, "snow_weather");
        weather.desertWeather = Effect("DesertWeather", weather.transform, "desert_weather");
        weather.discoWeather = Effect("DiscoWeather", weather.transform, "disco_weather");
        weather.candyWeather = Effect("CandyWeather", weather.transform, "candy_weather");
        weather.robotWeather = Effect("RobotWeather", weather.transform, "robot_weather");
        Make("Collectables", null).AddComponent<CollectablesManager>();
        EarnCoinsAnimationManager earn = Make("EarnCoins", null).AddComponent<EarnCoinsAnimationManager>();
        // Eight coins, EarnCoin1 to EarnCoin8, each an Image with the coin sprite and its own
        // EarnCoinAnimation. The list order follows their numbers.
        earn.coins = new List<EarnCoinAnimation>();
        for (int i = 1; i <= 8; i++)
        {
            earn.coins.Add(Picture("EarnCoin" + i, earn.transform, "coin").gameObject.AddComponent<EarnCoinAnimation>());
        }

        // BuildPlayer also makes the Buffers root and hands it to the player; the GameManager
        // keeps only the PlayerManager.
        game.PlayerManagerScript = BuildPlayer();

        GameUI ui = Make("GameUI", null).AddComponent<GameUI>();
        // Make always adds a RectTransform, so this GetComponent finds one on the otherwise bare
        // strip object.
        ui.strip = Make("ScoreStrip", ui.transform).GetComponent<RectTransform>();
        // The best score is drawn at size 90 and the current score at 150; the coin label keeps
        // the default 60.
        ui.bestScoreText = Label("Best", ui.transform, "0", 90);
        ui.currScoreText = Label("Score", ui.transform, "0", 150);
        Picture("CoinIcon", ui.transform, "coin");
        ui.coinText = Label("Coins", ui.transform, "0");
        game.GameUIScript = ui;

        // The game-over screen starts hidden: ResetGame only hides it once it has been shown. It and the
        // strips sit under GameUI, which the gift, prize machine, store and settings screens hide: no click under them.
        GameObject over = Make("Gameover", ui.transform);
        over.SetActive(false);
        Gameover gameover = over.AddComponent<Gameover>();
        // Play resets the game directly. Leaderboard and share go through their own scripts, while
        // settings and store reach screens that are built later.
        gameover.playButton = Btn("PlayButton", over.transform, "btn_play", game.ResetGame);
        gameover.leaderboardButton = Scripted<GooglePlayButtonScript>("LeaderboardButton", over.transform, "btn_leaderboard", s => s.ButtonClicked);
        gameover.shareButton = Share("ShareButton", over.transform, SillyShareButtonScript.InviteType.GameoverScreen);
        // This is a lambda rather than the method group settings.ActivateSettings, because binding
        // the method group would need the object now. The lambda reads settings only when the
        // button is clicked.
        gameover.settingsButton = Btn("SettingsButton", over.transform, "btn_settings", () => settings.ActivateSettings());
        Button storeButton = Btn("StoreButton", over.transform, "btn_store", () => store.ActivateSkinStore());
        // Only play, settings and store get a click sound. Each ButtonClickedSound listener is
        // added after the button's action, so the UnityEvent invokes it second.
        foreach (Button button in new[] { gameover.playButton, gameover.settingsButton, storeButton })
        {
            button.onClick.AddListener(button.gameObject.AddComponent<ButtonClickedSound>().PlayButtonClick);
        }
        game.GameoverScript = gameover;

        // NewRecord keeps its strip and banner in private fields, so they are set through SetField
        // by name. Both objects start inactive.
        NewRecord record = Make("NewRecord", null).AddComponent<NewRecord>();
        GameObject recordStrip = Make("NewRecordStrip", record.transform);
        recordStrip.SetActive(false);
        Image recordImage = Picture("NewRecordBanner", record.transform, "new_record");
        recordImage.gameObject.SetActive(false);
        SetField(record, "strip", recordStrip.GetComponent<RectTransform>());
        SetField(record, "newRecordImage", recordImage);
        game.NewRecordScript = record;

        BuildStrips(ui.transform);
        // Chained assignment: the same SkinStore goes both to GameManager and to the local that
        // the store button's lambda reads.
        game.SkinStoreScript = store = BuildStore(camera);
        BuildPrizeMachine();
        BuildGift();
        // The last screen built. Assigning settings here fills the local that the gameover
        // settings button's lambda reads when clicked.
        settings = BuildSettings(game);

        Transition transition = Make("Transition", null).AddComponent<Transition>();
        // The fade is a RawImage on the Transition object itself, white with alpha 0, so it starts
        // fully transparent.
        transition.fadeImage = transition.gameObject.AddComponent<RawImage>();
        transition.fadeImage.color = new Color(1f, 1f, 1f, 0f);
        game.TransitionScript = transition;

        // The please-wait object is deactivated before PleaseWait is added, so the screen starts
        // hidden.
        GameObject wait = Make("PleaseWait", null);
        Label("PleaseWaitText", wait.transform, "Please wait...");
        wait.SetActive(false);
        game.PleaseWaitScript = wait.AddComponent<PleaseWait>();
    }

    static void BuildSound()
    {
        // Make adds the AudioSource, which is handed to the manager. Then every public AudioClip
        // field gets a clip named after the field, since GetFields without flags lists public
        // fields only. A new public clip field needs no change here; private clip fields stay
        // null.
        SoundManager sound = Make("SoundManager", null, typeof(AudioSource)).AddComponent<SoundManager>();
        sound.audioSource = sound.GetComponent<AudioSource>();
        foreach (FieldInfo field in typeof(SoundManager).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(sound, new AudioClip(field.Name));
            }
        }
    }

    // Materials named <part>_<Theme>, as TexturesManager's fields are.
    static void BuildTextures()
    {
        // Three parts times each Theme name. For example, part "cliff" and theme Snow make a
        // material from shader "Sled/cliff", named "cliff_Snow" and stored in TexturesManager's
        // public field cliff_Snow.
        TexturesManager textures = Make("Textures", null).AddComponent<TexturesManager>();
        foreach (string part in new[] { "cliff", "plane", "coin" })
        {
            foreach (string theme in ThemeNames)
            {
                Material material = new Material(Shader.Find("Sled/" + part));
                material.name = part + "_" + theme;
                typeof(TexturesManager).GetField(material.name).SetValue(textures, material);
            }
        }
    }

    static PlayerManager BuildPlayer()
    {
        PlayerManager player = Make("Player", null).AddComponent<PlayerManager>();
        // The list is filled with Skins.Length nulls, then indexed by skin id, not by store
        // position: Chicken, at store position 3, goes to slot 19. The ids cover 0 to 35 once
        // each, so every slot is filled. An id outside that range would throw; a repeated one
        // would leave a slot null.
        player.characters = new List<GameObject>(new GameObject[Skins.Length]);
        foreach (var skin in Skins)
        {
            player.characters[skin.id] = Make(skin.name, player.transform, typeof(MeshRenderer));
        }
        // Buffers is its own root with one effect per theme; the player reaches it through
        // buffersScript.
        Buffers buffers = Make("Buffers", null).AddComponent<Buffers>();
        buffers.snow_Buffer = Effect("SnowBuffer", buffers.transform, "snow_buffer");
        buffers.desert_Buffer = Effect("DesertBuffer", buffers.transform, "desert_buffer");
        buffers.disco_Buffer = Effect("DiscoBuffer", buffers.transform, "disco_buffer");
        buffers.candy_Buffer = Effect("CandyBuffer", buffers.transform, "candy_buffer");
        buffers.robot_Buffer = Effect("RobotBuffer", buffers.transform, "robot_buffer");
        player.buffersScript = buffers;
        return player;
    }

    // StripManager on an object live at load; four slots with the children Strip.Awake looks up by name.
    static void BuildStrips(Transform parent)
    {
        StripManager manager = Make("Strips", parent).AddComponent<StripManager>();
        manager.stripPresetsList = new List<StripManager.StripPreset>();
        // Each table row becomes a preset. A null icon, which only the CharIAP row has, means no
        // sprite and the text at x 0. Any icon puts the text at x -100; for example, RED_EarnCoins
        // gets the sprite icon_video.
        foreach (var p in StripPresets)
        {
            manager.stripPresetsList.Add(new StripManager.StripPreset
            {
                stripType = p.type, stripColor = p.color, stripIcon = p.icon == null ? null : new Sprite(p.icon),
                stripText = p.text, stripTextXPos = p.icon == null ? 0f : -100f
            });
        }
        // The strip character's light starts switched off.
        manager.characterLight = Make("StripCharacterLight", manager.transform, typeof(Light));
        manager.characterLight.SetActive(false);

        manager.strips = new List<Strip>();
        // Four identical slots, Strip1 to Strip4. Each has a Button on the slot that calls its
        // Strip, a child Image, a Text at size 120, and an IAPButton with its own child Text, so
        // two children named Text sit at different depths.
        for (int i = 1; i <= 4; i++)
        {
            GameObject slot = Make("Strip" + i, manager.transform, typeof(RawImage));
            Strip strip = slot.AddComponent<Strip>();
            slot.AddComponent<Button>().onClick.AddListener(strip.StripButtonClicked);
            Picture("Image", slot.transform, null);
            Label("Text", slot.transform, "", 120);
            Label("Text", Picture("IAPButton", slot.transform, "btn_buy").transform, "");
            manager.strips.Add(strip);
        }

        manager.stripCharacters = new List<StripCharacter>();
        // This is the store position, not the skin id: FindIndex gives 3 for Chicken, whose id is
        // 19. If no skin were named Chicken, FindIndex would give -1 and Skins[-1] would throw
        // IndexOutOfRangeException.
        int chicken = Array.FindIndex(Skins, s => s.name == "Chicken");
        StripCharacter character = Make("StripCharacterChicken", manager.transform).AddComponent<StripCharacter>();
        character.characterStripProductEnum = IAPProductEnum.Chicken;
        character.characterStripIndex = chicken;
        // The default price is the table's price text for that position, "$0.99" for Chicken.
        character.defaultPrice = Skins[chicken].price;
        // The chicken model starts inactive under the strip character.
        character.characterModel = Make("StripChickenModel", character.transform, typeof(MeshRenderer));
        character.characterModel.SetActive(false);
        manager.stripCharacters.Add(character);
    }

    // The store canvas (its GraphicRaycaster is the SSManager parent's), the SkinStore screen and the
    // holder with the slider at x = 500, where SSSlider measures the centred skin from.
    static SkinStore BuildStore(Camera camera)
    {
        // The canvas and the raycaster sit on one root; the manager, the SkinStore screen and the
        // holder are its children.
        GameObject canvas = Make("StoreCanvas", null, typeof(Canvas), typeof(GraphicRaycaster));
        SSManager manager = Make("SkinStoreManager", canvas.transform).AddComponent<SSManager>();
        SkinStore store = Make("SkinStore", canvas.transform).AddComponent<SkinStore>();
        GameObject holder = Make("StoreHolder", canvas.transform);
        GameObject sliderObject = Make("StoreSlider", holder.transform, typeof(ScrollRect));
        sliderObject.transform.localPosition = new Vector3(500f, 0f, 0f);
        SSSlider slider = sliderObject.AddComponent<SSSlider>();
        RectTransform panel = Make("StorePanel", sliderObject.transform).GetComponent<RectTransform>();

        Transform screen = store.transform;
        store.background = Raw("StoreBackground", screen, "store_background", Color.white);
        store.skinsAmountText = Label("OwnedSkins", screen, "");
        // Play and buy get no listener here; ActionButton, below, adds SSCustomActionButton's
        // click handler to each.
        store.playButton = Btn("StorePlayButton", screen, "btn_play", null);
        store.buyButton = Btn("StoreBuyButton", screen, "btn_buy", null);
        store.buyButtonPriceText = Label("StoreBuyPrice", store.buyButton.transform, "");
        SSCustomActionButton play = ActionButton(store.playButton);
        SSCustomActionButton buy = ActionButton(store.buyButton);
        store.cameraButton = Share("StoreCameraButton", screen, SillyShareButtonScript.InviteType.SkinStoreScreen);
        // The arrows drive the slider directly, and close calls SkinStore.DisableSkinStore.
        Btn("StoreLeftArrow", screen, "arrow_left", slider.DoLeftButton);
        Btn("StoreRightArrow", screen, "arrow_right", slider.DoRightButton);
        Btn("StoreCloseButton", screen, "btn_close", store.DisableSkinStore);

        manager.skinsInitType = SSManager.SkinsInitType.Index;
        manager.SS_Camera = camera;
        manager.cameraType = SSManager.CameraType.Orthographic;
        manager.SS_Holder = holder;
        manager.SS_SliderInfo = new SSManager.SSSliderInfo
        {
            SS_SliderHolder = slider, SS_PlaneType = SSSlider.SSSlider_PlaneTypes.Horizontal, SS_SliderPanel = panel,
            SS_SliderLerpSpeed = 10, SS_SliderDragType = SSManager.SSDragType.Constrained,
            SS_VelocityThreshold = SSManager.SSVelocityThreshold.MediumSpeed, SS_SliderInertia = SSManager.SSIntertiaType.None,
            SS_PivotType = SSManager.SSPivotType.Center, SS_ClickabilityZonePercentage = 0.25f
        };
        // The skin's texts; the SSEffect scripts fade, scale, move and turn them as the slider moves
        // (made after the slider, so they update after it has picked the centred skin).
        manager.SS_TitleInfo.SS_Title = Label("StoreSkinTitle", screen, "", 80).gameObject.AddComponent<SSTitle>();
        manager.SS_TitleInfo.SS_Title.gameObject.AddComponent<SSEffectOpacity>().SSEffect_Region = SSEffectOpacity.SSEffectRegion.Full;
        manager.SS_DescriptionInfo.SS_Description = Label("StoreSkinDescription", screen, "", 40).gameObject.AddComponent<SSDescription>();
        SSEffectScale scale = manager.SS_DescriptionInfo.SS_Description.gameObject.AddComponent<SSEffectScale>();
        scale.SSEffect_Region = SSEffectScale.SSEffectRegion.Half;
        scale.SSEffect_MinimumScale = 0.5f;
        manager.SS_DescriptionInfo.SS_DescriptionImageObject = Picture("StoreDescriptionIcon", screen, null);
        manager.SS_CurrencyInfo.SS_Currency = Label("StoreSkinPrice", screen, "", 60).gameObject.AddComponent<SSCurrency>();
        SSEffectPosition move = manager.SS_CurrencyInfo.SS_Currency.gameObject.AddComponent<SSEffectPosition>();
        move.SSEffect_Region = SSEffectPosition.SSEffectRegion.Quarter;
        move.SSEffect_MoveAmount = 100f;
        manager.SS_CurrencyInfo.SS_CurrencyImageObject = Picture("StorePriceCoin", screen, "coin");
        SSEffectRotation turn = manager.SS_CurrencyInfo.SS_CurrencyImageObject.gameObject.AddComponent<SSEffectRotation>();
        turn.SSEffect_Region = SSEffectRotation.SSEffectRegion.Half;
        turn.SSEffect_RotationAmount = 30f;
        manager.SS_EnlargeSkin = new SSManager.SSEnlargeSkin { SS_EnlargeSkinAtCenter = true, SS_EnlargeMaximumSize = 1.3f };
        manager.SS_Lock = Picture("StoreLock", screen, "lock").gameObject.AddComponent<SSCustomLock>();
        manager.SS_ParticleSystem = Make("StoreFireworks", screen, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Play first, then buy, the same order in which the two action buttons were made above.
        manager.SS_ActionButton = new SSActionButton[] { play, buy };
        manager.SS_SkinDistance = 200;
        manager.SS_CurrencyPrefsName = "Coins";
        manager.unlockedShader = Shader.Find("Sled/Unlocked");
        // One coin sprite is shared by every skin's currency info.
        Sprite coin = new Sprite("coin");
        for (int i = 0; i < Skins.Length; i++)
        {
            // A copy per iteration: the for loop's i is one variable shared by all iterations, so
            // a lambda run after the loop would read Skins.Length and index past the table.
            // skinsOrder is filled in store position order.
            int index = i;
            manager.skinsOrder.Add(Engine.MakePrefab(() => BuildSkin(index, coin)).GetComponent<SSSkin>());
        }
        return store;
    }

    static SSCustomActionButton ActionButton(Button button)
    {
        // Both store buttons get the same play and buy sprites and use the Image that Btn's
        // Picture put on the button. The click listener is added here, since Btn was given none.
        SSCustomActionButton action = button.gameObject.AddComponent<SSCustomActionButton>();
        action.SSActionButton_Image = button.GetComponent<Image>();
        action.SSActionButton_PlaySprite = new Sprite("btn_play");
        action.SSActionButton_BuySprite = new Sprite("btn_buy");
        button.onClick.AddListener(action.ActionButtonClicked);
        return action;
    }

    // A skin prefab: the skin (RectTransform, SSSkin, SSSkinScale), its model and, for skins that can be
    // locked, a lock as a direct child.
    static GameObject BuildSkin(int index, Sprite coin)
    {
        // Builds the prefab for one store position from its Skins row. buyable covers game, IAP
        // and achievement items, and only those get a lock child; default, random and coming-soon
        // skins get none. Only achievement items start locked.
        var def = Skins[index];
        GameObject go = Make("Skin" + def.name, null);
        SSSkin skin = go.AddComponent<SSSkin>();
        go.AddComponent<SSSkinScale>();
        bool buyable = def.type == SkinType.GameItem || def.type == SkinType.IAPItem || def.type == SkinType.AchievementItem;
        // Any type not listed, such as ComingSoon, falls to the last arm. An achievement's text
        // includes its price, so SheRobot reads "Hold 1000 coins to unlock".
        string description = def.type switch
        {
            SkinType.DefaultSkin => "Your first sled",
            SkinType.RandomGameItem => "A random rider of yours each run",
            SkinType.GameItem => "Buy with coins",
            SkinType.IAPItem => "Buy once, ride forever",
            SkinType.AchievementItem => "Hold " + def.price + " coins to unlock",
            _ => "Coming soon",
        };
        // The price shows as currency only when it is non-empty and not an IAP price: WhaleSailor
        // shows 400, Chicken's $0.99 stays hidden, and SledKid's empty price hides it.
        skin.skinInfo = new SSSkin.SSSkinInfo
        {
            skinIndex = def.id, skinType = def.type,
            skinLock = new SSSkin.SSSkinLockInfo { locked = def.type == SkinType.AchievementItem },
            title = new SSSkin.SSSkinTextInfo { isActive = true, text = AddSpaceToString.AddSpacesToSentence(def.name, true) },
            description = new SSSkin.SSSkinDescriptionInfo { isActive = true, text = description },
            currency = new SSSkin.SSSkinCurrencyInfo
            {
                isActive = def.price != "" && def.type != SkinType.IAPItem, text = def.price, currencyImage = coin
            },
        };
        // priceString keeps the raw table text, including an IAP item's dollar price.
        skin.priceString = def.price;
        skin.SSSkin_SubParent = Make(def.name + "Model", go.transform, typeof(MeshRenderer));
        skin.SSSkin_Renderer = skin.SSSkin_SubParent.GetComponent<MeshRenderer>();
        // Every skin starts with a material from the Sled/Locked shader; the manager holds
        // Sled/Unlocked as its unlockedShader.
        skin.SSSkin_Renderer.material = new Material(Shader.Find("Sled/Locked"));
        if (buyable)
        {
            // The lock is named after the skin, for example WhaleSailorLock, and the same Image is
            // also set as the SSCustomSkinLock's own image.
            Image lockImage = Picture(def.name + "Lock", go.transform, "lock");
            skin.SSSkin_SkinLock = lockImage.gameObject.AddComponent<SSCustomSkinLock>();
            skin.SSSkin_SkinLock.SSSkinLock_Image = lockImage;
        }
        return go;
    }

    static void BuildPrizeMachine()
    {
        // The prize light is a separate root. The manager and the animation share the PrizeMachine
        // root, and the manager reaches the animation through machineAnimationScript.
        GameObject light = Make("PrizeLight", null, typeof(Light));
        GameObject root = Make("PrizeMachine", null);
        PrizeMachineManager prizes = root.AddComponent<PrizeMachineManager>();
        GrabMachineAnimation grab = root.AddComponent<GrabMachineAnimation>();
        prizes.directionalLight = light;
        prizes.machineAnimationScript = grab;

        grab.machine = Make("Machine", root.transform, typeof(MeshRenderer));
        // The door is a child of the machine; the prize and the flash are children of the root.
        // The flash is white at alpha 0, so it is invisible at start.
        grab.machineDoor = Make("MachineDoor", grab.machine.transform, typeof(MeshRenderer));
        grab.machineThePrize = Make("MachineThePrize", root.transform, typeof(MeshRenderer));
        grab.machineWhiteBG = Raw("PrizeFlash", root.transform, null, new Color(1f, 1f, 1f, 0f));
        // Six capsules, Capsule1 to Capsule6, each with a Rigidbody and a Prize.
        grab.machinePrizeArr = new Prize[6];
        for (int i = 0; i < grab.machinePrizeArr.Length; i++)
        {
            grab.machinePrizeArr[i] = Make("Capsule" + (i + 1), root.transform, typeof(Rigidbody)).AddComponent<Prize>();
        }
        grab.coinsText = Label("PrizeCoins", root.transform, "");
        grab.prizeTitleText = Label("PrizeTitle", root.transform, "", 90);
        grab.prizeRarityText = Label("PrizeRarity", root.transform, "");
        grab.prizeExistenceText = Label("PrizeNewOrOwned", root.transform, "");
        // The try-again button has two sprites, an active one and a grey one; the button itself
        // starts with the active sprite.
        grab.tryAgainActive = new Sprite("btn_try_again");
        grab.tryAgainGrey = new Sprite("btn_try_again_grey");
        // Raffle starts the animation on GrabMachineAnimation, while play, exit and retry go to
        // PrizeMachineManager.
        grab.prizeRaffleButton = Btn("RaffleButton", root.transform, "btn_raffle", grab.ActivateGrabMachineAnimation);
        grab.prizePlayButton = Btn("PrizePlayButton", root.transform, "btn_play", prizes.PlayPrize);
        grab.prizeCameraButton = Share("PrizeCameraButton", root.transform, SillyShareButtonScript.InviteType.PrizeMachineScreen);
        grab.prizeExitButton = Btn("PrizeExitButton", root.transform, "btn_close", prizes.ExitPrizeScreen);
        grab.prizeTryAgainButton = Btn("TryAgainButton", root.transform, "btn_try_again", prizes.Retry);

        prizes.prizeCharacterList = new List<PrizeCharacter>();
        GameObject holder = Make("PrizeCharacters", root.transform);
        foreach (var p in Prizes)
        {
            PrizeCharacter character = Make("Prize" + p.skin, holder.transform, typeof(MeshRenderer)).AddComponent<PrizeCharacter>();
            // Enum.Parse reads the skin name as an IAPProductEnum member name and throws
            // ArgumentException if no member matches.
            character.identifier = (IAPProductEnum)Enum.Parse(typeof(IAPProductEnum), p.skin);
            // A one-based store position: Snowman, at position 14, gets 15. A name missing from
            // Skins would give FindIndex -1, and so storeIndex 0.
            character.storeIndex = Array.FindIndex(Skins, s => s.name == p.skin) + 1;
            character.theme = p.theme;
            character.rarity = p.rarity;
            character.themeOpener = p.opener;
            prizes.prizeCharacterList.Add(character);
        }
    }

    static void BuildGift()
    {
        GameObject light = Make("GiftLight", null, typeof(Light));
        GiftUI gift = Make("Gift", null).AddComponent<GiftUI>();
        gift.directionalLight = light;
        // The same blue as the blue strips. The flash laid over it starts white at alpha 0.
        gift.blueBG = Raw("GiftBackground", gift.transform, "gift_background", new Color(0.2f, 0.5f, 1f));
        gift.gift = Picture("GiftBox", gift.transform, "gift_box").gameObject;
        gift.freeGiftButtonImage = Picture("GiftTapToOpen", gift.transform, "tap_to_open");
        // Tapping the button calls GetGift; the tap-to-open picture is a separate Image.
        gift.freeGiftButton = Btn("GiftButton", gift.transform, "btn_gift", gift.GetGift);
        gift.coinImage = Picture("GiftCoinIcon", gift.transform, "coin");
        gift.coinsText = Label("GiftCoins", gift.transform, "");
        gift.earnedCoinsText = Label("GiftEarnedCoins", gift.transform, "", 90);
        gift.whiteBG = Raw("GiftFlash", gift.transform, null, new Color(1f, 1f, 1f, 0f));
    }

    static Settings BuildSettings(GameManager game)
    {
        GameObject root = Make("Settings", null);
        // The settings root is deactivated before anything is added, so the screen starts hidden.
        root.SetActive(false);
        Settings settings = root.AddComponent<Settings>();
        Transform t = root.transform;
        Label("SettingsTitle", t, "SETTINGS", 90);
        // Scripted returns the Button, so the sound script is fetched from the same object. Its
        // image is the button's own Image, which starts on sound_on.
        SoundButtonScript sound = Scripted<SoundButtonScript>("SoundButton", t, "sound_on", s => s.ButtonClicked).GetComponent<SoundButtonScript>();
        sound.soundImage = sound.GetComponent<Image>();
        sound.soundOn = new Sprite("sound_on");
        sound.soundOff = new Sprite("sound_off");
        Button restore = Scripted<RestoreIAPButtonScript>("RestoreButton", t, "btn_restore", s => s.ButtonClicked);
        // Settings keeps only the restore script; the share, more-games and sign-in buttons act
        // only through their own click handlers.
        settings.restoreButtonScript = restore.GetComponent<RestoreIAPButtonScript>();
        Share("SettingsShareButton", t, SillyShareButtonScript.InviteType.SettingsScreen);
        Scripted<MoreGamesButtonScript>("MoreGamesButton", t, "btn_more_games", s => s.ButtonClicked);
        Scripted<GooglePlayButtonScript>("SignInButton", t, "btn_sign_in", s => s.ButtonClicked);
        Btn("SettingsCloseButton", t, "btn_close", settings.DisableSettings);
        return settings;
    }

    // ---- helpers: every object is a UI object (RectTransform), parented without moving ----

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // RectTransform always comes first, then the requested components: Make("Cliff", t,
        // typeof(MeshRenderer)) creates an object with a RectTransform and a MeshRenderer. A null
        // parent leaves the object at the scene root. SetParent with false keeps its local
        // position, rotation and scale as they are.
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        GameObject go = new GameObject(name, all);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // A particle effect, drawn as a picture named after it (e.g. snow_weather) so that show lists it while on.
    static GameObject Effect(string name, Transform parent, string art)
    {
        GameObject go = Make(name, parent, typeof(ParticleSystem));
        // The particle system and a RawImage share one object; the texture name is the art name
        // passed in, not the object name.
        go.AddComponent<RawImage>().texture = new Texture2D(art);
        return go;
    }

    static Text Label(string name, Transform parent, string text, int fontSize = 60)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        // Labels default to font size 60 unless a size is passed.
        label.fontSize = fontSize;
        return label;
    }

    static Image Picture(string name, Transform parent, string sprite)
    {
        Image image = Make(name, parent).AddComponent<Image>();
        // A null sprite name leaves the Image without a sprite, as the strip slots' Image and the
        // store's description icon use.
        image.sprite = sprite == null ? null : new Sprite(sprite);
        return image;
    }

    static RawImage Raw(string name, Transform parent, string texture, Color color)
    {
        RawImage image = Make(name, parent).AddComponent<RawImage>();
        // A null texture name leaves the image blank; the flashes use this with a transparent
        // white colour.
        image.texture = texture == null ? null : new Texture2D(texture);
        image.color = color;
        return image;
    }

    static Button Btn(string name, Transform parent, string sprite, UnityAction click)
    {
        // Every button is a Button on a Picture, so each one has an Image. A null click adds no
        // listener and leaves the wiring to the caller.
        Button button = Picture(name, parent, sprite).gameObject.AddComponent<Button>();
        if (click != null)
        {
            button.onClick.AddListener(click);
        }
        return button;
    }

    // A button whose script sits on the button itself, its onClick wired to the script's method.
    static Button Scripted<T>(string name, Transform parent, string sprite, Func<T, UnityAction> click) where T : MonoBehaviour
    {
        Button button = Btn(name, parent, sprite, null);
        // The component is added before click runs, so s => s.ButtonClicked yields a delegate
        // bound to that new instance.
        button.onClick.AddListener(click(button.gameObject.AddComponent<T>()));
        return button;
    }

    static Button Share(string name, Transform parent, SillyShareButtonScript.InviteType type)
    {
        Button button = Scripted<SillyShareButtonScript>(name, parent, "btn_share", s => s.ButtonClicked);
        // Every share button uses the btn_share sprite; only the invite type tells the four of
        // them apart.
        button.GetComponent<SillyShareButtonScript>().inviteType = type;
        return button;
    }

    // Sets a private [SerializeField] field, as the scene file would.
    static void SetField(object target, string field, object value)
    {
        // Looks for public or non-public instance fields on the target's runtime type. A private
        // field declared in a base class is not found. An unknown name makes GetField return null,
        // so SetValue throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
