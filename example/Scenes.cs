/*
 * Builds every scene and prefab in code, the way the engine would otherwise load them from files,
 * and wires them to the game's own components. Register runs first: it makes the manager prefabs
 * and registers four named scenes, each with a builder method that the engine calls when that
 * scene loads. Each builder creates objects with Make, fills the game components' fields with
 * references to those objects, and attaches button listeners through AddButton. The managers array
 * that Register fills is read later by Loading, so Register must come before any scene is built.
 * HoldButtons is shared state: the game scene adds the move buttons to it, and the typed press and
 * release commands look them up there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The build list: each scene and prefab made in code as the engine would load it from its file,
/// with the objects, the references between them and the buttons' wiring. The game's own classes
/// do the rest.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The order of these names is significant. Each list yields one shop item, preview model and
	/// material per name, in this order. Skins is also split for the bots: Take(3) gives Tom, Max
	/// and Leo to the male prefab, and Skip(3) gives Ann, Kate and Mia to the female one.
	/// </summary>
	public static readonly string[] Skins = { "Tom", "Max", "Leo", "Ann", "Kate", "Mia" };
	public static readonly string[] Rackets = { "Wood", "Carbon", "Titan" };
	public static readonly string[] Balls = { "Classic", "Fire", "Ice" };

	/// <summary>
	/// The hold buttons (the move buttons): what pressing and letting go of each one calls.
	/// </summary>
	public static readonly Dictionary<GameObject, (Action press, Action release)> HoldButtons = new Dictionary<GameObject, (Action, Action)>();

	/// <summary>
	/// Null until Register runs. Loading hands this array to WorldInit as its
	/// dontDestroyOnLoadPrefabs.
	/// </summary>
	private static GameObject[] managers;

	/// <summary>
	/// Registers the build list. The managers' prefabs are assets that live for the whole run.
	/// </summary>
	public static void Register()
	{
		// Some managers get a fresh asset before they are returned. SaveManager gets an empty
		// SaveCell, and SheetsManager gets a SheetsList. The others keep their component defaults.
		managers = Engine.MakeAsset(() => new[]
		{
			Manager<SaveManager>(m => m.saveCell = ScriptableObject.CreateInstance<SaveCell>()),
			Manager<MoneyController>(null),
			Manager<AdsManager>(null),
			Manager<dRHlUAXwE3629rfC6018D414NptVFz>(null),
			Manager<AnalyticsManager>(null),
			Manager<FirebaseManager>(null),
			Manager<SheetsManager>(m =>
			{
				// These sheet names are plain keys handed to SheetsManager. Nothing else in this
				// code reads them.
				m.sheetsList = ScriptableObject.CreateInstance<SheetsList>();
				m.sheetsList.SkinsSheet = "skins";
				m.sheetsList.RacketsSheet = "rackets";
				m.sheetsList.BallsSheet = "balls";
			}),
			Manager<CuebiqInit>(null),
		});
		// Each scene name is paired with its builder. These names are what the typed scene command
		// checks through Engine.SceneIndex before it loads a scene.
		Engine.AddScene("loading", Loading);
		Engine.AddScene("menu", Menu);
		Engine.AddScene("game", Game);
		Engine.AddScene("test", Test);
	}

	/// <summary>
	/// The object is named after the component type, so for SaveManager both are "SaveManager". A
	/// null setUp leaves the component untouched.
	/// </summary>
	private static GameObject Manager<T>(Action<T> setUp) where T : Component
	{
		var go = new GameObject(typeof(T).Name, typeof(T));
		setUp?.Invoke(go.GetComponent<T>());
		return go;
	}

	/// <summary>
	/// WorldInit reads managers here, which is why Register must already have run.
	/// </summary>
	private static void Loading()
	{
		Make("ClearPlayerPrefs", null, typeof(ClearPlayerPrefs));
		// The prefab array is the same one Register built; it is not a copy made per load.
		Make("WorldInit", null, typeof(WorldInit)).GetComponent<WorldInit>().dontDestroyOnLoadPrefabs = managers;
		Make("LoadingManager", null, typeof(LoadingManager));
		AddLabel("Loading", Make("Canvas").transform, "Loading...");
	}

	/// <summary>
	/// The menu scene is one canvas holding a screen object per MenuState, plus the managers those
	/// screens call. Each screen's buttons carry the names that the typed click command matches.
	/// </summary>
	private static void Menu()
	{
		Make("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
		var canvas = Make("Canvas").transform;
		var menu = Make("MenuManager", null, typeof(MenuManager)).GetComponent<MenuManager>();
		var play = Make("PlayParameters", null, typeof(PlayParameters)).GetComponent<PlayParameters>();

		var first = Make("First Screen", canvas);
		// The first screen's Play button opens the shop; it does not start a match.
		AddButton("Play", first.transform, menu.OpenShop);
		AddButton("Settings", first.transform, () => menu.SetMenuState(MenuState.Settings));
		AddButton("Quests", first.transform, menu.OpenQuests);
		AddButton("More Games", first.transform, menu.SendMoreGames);
		AddButton("Rate", first.transform, menu.SendRateGame);
		AddButton("Share", first.transform, () => menu._FlurryEvent("Tap Share"));
		// This button is made with no listeners. Its SendFlurryEvent component is added
		// afterwards, and only then can the listener that uses it be attached.
		var facebook = AddButton("Facebook", first.transform).gameObject.AddComponent<SendFlurryEvent>();
		facebook.GetComponent<Button>().onClick.AddListener(() => facebook.SetStringEvent("Tap Facebook"));
		AddButton("Cheats Left", first.transform, () => menu.TapEnableCheats(true));
		AddButton("Cheats Right", first.transform, () => menu.TapEnableCheats(false));
		// This label and the shop's coin label both end up in menu.moneyText.
		var firstCoins = AddLabel("Coins", first.transform);

		var shop = Make("Shop Screen", canvas);
		// ShopScreen returns the controller and hands back the shop's own coin label through
		// coins.
		var shopController = ShopScreen(shop.transform, out var shopCoins);
		AddButton("Back", shop.transform, shopController.PrevPanel);
		AddButton("Play", shop.transform, shopController.Play);
		AddButton("Close", shop.transform, menu.CloseShop);
		menu.shopController = shopController;

		var gender = Make("Gender", canvas);
		// The flags follow the button names: true is Male and false is Female.
		AddButton("Male", gender.transform, () => play.SetGender(true));
		AddButton("Female", gender.transform, () => play.SetGender(false));
		AddButton("Back", gender.transform, menu.PrevPanel);
		var mode = Make("Game Mode", canvas);
		// The flag is true only for Tutorial.
		AddButton("Match", mode.transform, () => play.SetGameMode(false));
		AddButton("Tutorial", mode.transform, () => play.SetGameMode(true));
		AddButton("Back", mode.transform, menu.PrevPanel);
		var difficulty = Make("Difficulty", canvas);
		// The difficulty levels run 0 to 2, from Training to Unbeatable.
		AddButton("Training", difficulty.transform, () => play.SetDifficulty(0));
		AddButton("Average", difficulty.transform, () => play.SetDifficulty(1));
		AddButton("Unbeatable", difficulty.transform, () => play.SetDifficulty(2));
		AddButton("Back", difficulty.transform, menu.PrevPanel);

		var settingsPanel = Make("Settings Screen", canvas);
		var settings = Make("SettingsManager", null, typeof(SettingsManager)).GetComponent<SettingsManager>();
		// The sliders are named Sound and Music, so the command "slide Sound 0.5" takes the words
		// between the verb and the last word as the name ("Sound") and sets that slider's value to
		// 0.5.
		settings.soundSlider = Make("Sound", settingsPanel.transform, typeof(Slider)).GetComponent<Slider>();
		settings.musicSlider = Make("Music", settingsPanel.transform, typeof(Slider)).GetComponent<Slider>();
		// AddButton returns the Button. The Image is added to the same object, so the settings
		// manager swaps sprites on the button that was clicked.
		settings.soundButtonImage = AddButton("Sound Button", settingsPanel.transform, settings.SoundButtonClick).gameObject.AddComponent<Image>();
		settings.musicButtonImage = AddButton("Music Button", settingsPanel.transform, settings.MusicButtonClick).gameObject.AddComponent<Image>();
		settings.soundSpriteOn = new Sprite { name = "sound on" };
		settings.soundSpriteOff = new Sprite { name = "sound off" };
		settings.musicSpriteOn = new Sprite { name = "music on" };
		settings.musicSpriteOff = new Sprite { name = "music off" };
		AddButton("Back", settingsPanel.transform, menu.OpenFirstStartScreen);

		var quest = Make("Quest Screen", canvas);
		AddLabel("Quest List", quest.transform, "No quests yet");
		AddButton("Close", quest.transform, menu.CloseQuests);
		var loading = Make("Loading Screen", canvas);
		AddLabel("Loading", loading.transform, "Loading...");

		// The list has one Panel per screen built above. The License Panel is left out of it.
		menu.panels = new List<Panel>
		{
			new Panel { state = MenuState.FirstScreen, gameObjects = new[] { first } },
			new Panel { state = MenuState.Shop, gameObjects = new[] { shop } },
			new Panel { state = MenuState.Gender, gameObjects = new[] { gender } },
			new Panel { state = MenuState.GameMode, gameObjects = new[] { mode } },
			new Panel { state = MenuState.Difficulty, gameObjects = new[] { difficulty } },
			new Panel { state = MenuState.Settings, gameObjects = new[] { settingsPanel } },
			new Panel { state = MenuState.Quest, gameObjects = new[] { quest } },
			new Panel { state = MenuState.Loading, gameObjects = new[] { loading } },
		};
		menu.moneyText = new[] { firstCoins, shopCoins };
		menu.loadingPanel = loading;

		// The license's open button is placed under the first screen, so it appears and disappears
		// with that screen.
		var license = Make("LicenseManager", null, typeof(LicenseManager)).GetComponent<LicenseManager>();
		license.LicensePanel = Make("License Panel", canvas);
		license.licenseText = AddLabel("License Text", license.LicensePanel.transform);
		license.license = "Fonts, sounds and libraries are used under their own licences.";
		AddButton("Close License", license.LicensePanel.transform, () => license.ViewLicense(false));
		license.OpenLicenseButton = AddButton("License", first.transform, () => license.ViewLicense(true));

		// The menu's player shows its idle clip. The clip's events name methods at 0.2, 1 and 1.8
		// seconds into its 2.4 seconds.
		var character = Make("Menu Player", null, typeof(Animator), typeof(TennisPlayer));
		var tennisPlayer = character.GetComponent<TennisPlayer>();
		tennisPlayer.handTempBallPoint = Make("Hand", character.transform).transform;
		tennisPlayer.handTempBallPoint.localPosition = new Vector3(0.4f, 1.3f, 0f);
		tennisPlayer.tempBall = Engine.MakeAsset(() => Make("Menu Ball", null, typeof(MeshRenderer)));
		character.GetComponent<Animator>().defaultClip = Clip("idle", 2.4f, (0.2f, "ViewBall"), (1f, "ThrowDownBall"), (1.8f, "CatchBall"));
	}

	/// <summary>
	/// The shop screen with its three shops and their tabs, and the reader that fills the save from
	/// the sheets before the shops are built.
	/// </summary>
	private static ShopController ShopScreen(Transform screen, out Text coins)
	{
		// One item prefab is made per call and shared by all three shops. Menu and Game each call
		// this method, so each of those scenes gets its own prefab.
		var controller = Make("ShopController", null, typeof(ShopController)).GetComponent<ShopController>();
		var itemPrefab = Engine.MakeAsset(ItemPanel);
		var skins = AddShop<SkinsShop>(ShopType.SKINS, "Skins", screen, itemPrefab);
		skins.Skins = Skins.Select(n => new SkinsPrefabs(n, Model(n))).ToArray();
		var rackets = AddShop<RacketsShop>(ShopType.RACKETS, "Rackets", screen, itemPrefab);
		rackets.Rackets = Rackets.Select(n => new RacketPrefab(n, Model(n))).ToArray();
		var balls = AddShop<BallsShop>(ShopType.BALLS, "Balls", screen, itemPrefab);
		balls.balls = Balls.Select(n => new BallPrefab(n, Model(n))).ToArray();
		// The array order must match the tab indices used just below: 0 for skins, 1 for rackets,
		// 2 for balls.
		controller.shops = new Shop[] { skins, rackets, balls };
		AddButton("Skins", screen, () => controller.Select(0));
		AddButton("Rackets", screen, () => controller.Select(1));
		AddButton("Balls", screen, () => controller.Select(2));
		// Only the skins tab starts visible.
		rackets.shopPanel.SetActive(false);
		balls.shopPanel.SetActive(false);
		coins = AddLabel("Shop Coins", screen);
		// The reader is given the controller whose shops it fills.
		Make("SaveManagerDataReader", null, typeof(SaveManagerDataReader)).GetComponent<SaveManagerDataReader>().shopController = controller;
		return controller;
	}

	/// <summary>
	/// The shop component sits on its own root object, and its tab is placed under the screen.
	/// Items laid out in the tab's Content grid get 300 by 400 cells with 20 units between columns.
	/// </summary>
	private static T AddShop<T>(ShopType type, string name, Transform screen, SkinItemPanel itemPrefab) where T : Shop
	{
		var shop = Make(name + " Shop", null, typeof(T)).GetComponent<T>();
		shop.shopType = type;
		shop.shopPanel = Make(name + " Tab", screen);
		var content = Make("Content", shop.shopPanel.transform, typeof(RectTransform), typeof(GridLayoutGroup));
		content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(300f, 400f);
		content.GetComponent<GridLayoutGroup>().spacing = new Vector2(20f, 0f);
		// These fields are found by name on T with GetField(string), which searches public members
		// only. If T has no public field of that name, GetField returns null and the SetValue call
		// throws.
		typeof(T).GetField("ShopItemPrefab").SetValue(shop, itemPrefab);
		// Each shop gets its own 256 by 256 ARGB32 render texture with a 16-bit depth buffer.
		typeof(T).GetField("ExampleTexture").SetValue(shop, new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32));
		typeof(T).GetField("rootWindowTransform").SetValue(shop, content.transform);
		return shop;
	}

	/// <summary>
	/// The item's button calls TapToButton, which raises tapToButton with the panel itself. Since a
	/// control can be matched by any Text under it, an item can be clicked by the text of its name,
	/// price or mark label.
	/// </summary>
	private static SkinItemPanel ItemPanel()
	{
		var item = Make("Item", null, typeof(Button), typeof(SkinItemPanel));
		var panel = item.GetComponent<SkinItemPanel>();
		item.GetComponent<Button>().onClick.AddListener(panel.TapToButton);
		panel.nameText = AddLabel("Name", item.transform);
		panel.priceText = AddLabel("Price", item.transform);
		// Only the GameObject is kept, because SkinItemPanel shows or hides the mark and never
		// changes its text.
		panel.selectedMark = AddLabel("Selected", item.transform, "SELECTED").gameObject;
		panel.itemImage = Make("Preview", item.transform, typeof(RawImage)).GetComponent<RawImage>();
		return panel;
	}

	/// <summary>
	/// A preview model with its own camera, off until the shop shows it.
	/// </summary>
	private static GameObject Model(string name)
	{
		// One asset is made per name, for example "Fire Model" with its camera as a child.
		return Engine.MakeAsset(() =>
		{
			var model = Make(name + " Model", null, typeof(MeshRenderer));
			Make("Camera", model.transform, typeof(Camera)).SetActive(false);
			return model;
		});
	}

	/// <summary>
	/// The game scene sets up the camera, the court, the match controller with its prefabs, the
	/// in-game UI and its screens, and the prefs controller that ties them together.
	/// </summary>
	private static void Game()
	{
		var camera = Make("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(SmoothFollow));
		camera.tag = "MainCamera";
		var follow = camera.GetComponent<SmoothFollow>();
		// The camera follows a fixed point at (9, 4, 6), turned 225 degrees about the vertical
		// axis.
		follow.target = Point("Camera Point", new Vector3(9f, 4f, 6f), 225f);
		follow.wallClipStartPos = Point("Court Center", new Vector3(0f, 4f, 0f), 180f);
		follow.positionDamping = follow.rotationDamping = 2f;
		follow.useWallClip = true;
		// The mask has only the Walls layer's bit set. If Walls were layer 8, for example, the
		// mask would be 256.
		follow.wallClipMask = 1 << LayerMask.NameToLayer("Walls");

		// Worked from the sizes below: the floor's top is at y 0 and it spans z from -20 to 120.
		// The front wall's face is at z -10, and the side walls' inner faces are at x -8 and 8,
		// running from z -10 to 10. The lose area spans z from 10 to 210, so it begins where the
		// side walls end. Only the lose area is a trigger.
		Make("Court", null, typeof(ObjectsLoader)).GetComponent<ObjectsLoader>().locationObjects = Engine.MakeAsset(() => new[]
		{
			Box("Floor", "Floor", new Vector3(0f, -0.5f, 50f), new Vector3(60f, 1f, 140f), false),
			Box("Front Wall", "Walls", new Vector3(0f, 5f, -10.5f), new Vector3(16f, 10f, 1f), false),
			Box("Left Wall", "Walls", new Vector3(-8.5f, 5f, 0f), new Vector3(1f, 10f, 20f), false),
			Box("Right Wall", "Walls", new Vector3(8.5f, 5f, 0f), new Vector3(1f, 10f, 20f), false),
			Box("Lose Area", "Default", new Vector3(0f, 10f, 110f), new Vector3(60f, 20f, 200f), true),
		});

		var main = Make("MainController", null, typeof(MainController)).GetComponent<MainController>();
		main.startPoint = Point("Start Point", new Vector3(0f, 0f, 2f), 180f);
		// The two idle points sit either side of the start point, at x -2.5 and 2.5 and one and a
		// half units further along z.
		main.idlePoints = new[] { Point("Idle Point 1", new Vector3(-2.5f, 0f, 3.5f), 180f), Point("Idle Point 2", new Vector3(2.5f, 0f, 3.5f), 180f) };
		foreach (var point in main.idlePoints) point.gameObject.AddComponent<SpawnPoint>();
		main.MaleBot = Engine.MakeAsset(() => Character("Male Player", Skins.Take(3)));
		main.FemaleBot = Engine.MakeAsset(() => Character("Female Player", Skins.Skip(3)));
		main.BallPrefab = Engine.MakeAsset(BallPrefab);
		// The player controller is also wired to the move and punch buttons and to the tutorial
		// below.
		var player = main.playerController = Make("PlayerController", null, typeof(PlayerController)).GetComponent<PlayerController>();
		main.botController = Make("BotController", null, typeof(BotController)).GetComponent<BotController>();

		var canvas = Make("Canvas").transform;
		var ui = main.gameInterface = Make("GameInterface", null, typeof(GameInterface)).GetComponent<GameInterface>();
		var game = ui.GamePanel = Make("Game UI", canvas);
		ui.MoneyPanel = Make("Money Panel", game.transform);
		ui.MoneyText = AddLabel("Coins", ui.MoneyPanel.transform);
		ui.PlayerPointsPanel = Make("Player Points Panel", game.transform);
		ui.PlayerPointsText = AddLabel("Player Points", ui.PlayerPointsPanel.transform, "0");
		ui.EnemyPointsPanel = Make("Enemy Points Panel", game.transform);
		ui.EnemyPointsText = AddLabel("Enemy Points", ui.EnemyPointsPanel.transform, "0");
		ui.EventText = AddLabel("Event Text", game.transform);
		// Left and Right have no click listeners. They act only through HoldButtons: "press Left"
		// calls SetForwardDown, and "release Left" calls SetForwardUp.
		ui.LeftButton = AddHoldButton("Left", game.transform, player.SetForwardDown, player.SetForwardUp);
		ui.RightButton = AddHoldButton("Right", game.transform, player.SetBackwardDown, player.SetBackwardUp);
		ui.UpPunchButton = AddButton("Up Punch", game.transform, player.ActivateUpperPunch);
		ui.DownPunchButton = AddButton("Down Punch", game.transform, player.ActivateDownPunch);

		// This scene builds its own MenuManager, separate from the one in the menu scene.
		var menu = Make("MenuManager", null, typeof(MenuManager)).GetComponent<MenuManager>();
		AddButton("Pause", game.transform, () => menu.PauseButton(true));
		AddButton("Shop", game.transform, menu.OpenShopFromGame);
		var pause = Make("Pause Screen", canvas);
		AddButton("Resume", pause.transform, () => menu.PauseButton(false));
		AddButton("Restart", pause.transform, menu.RestartGame);
		AddButton("Menu", pause.transform, menu.OpenMenu);
		AddButton("Shop", pause.transform, menu.OpenShopFromGame);
		AddButton("More Games", pause.transform, menu.SendMoreGames);
		AddButton("Rate", pause.transform, menu.SendRateGame);
		AddButton("Delete All", pause.transform, menu.DeleteAllAndContinue);
		AddButton("Clear Data", pause.transform, menu.ClearData);

		// The WinLosePanel component sits on the screen object itself, so the panel that
		// GameInterface shows or hides is the whole screen.
		var winLose = Make("Win Lose Screen", canvas, typeof(WinLosePanel));
		var panel = ui.LosePanel = winLose.GetComponent<WinLosePanel>();
		panel.HeaderImage = Make("Header", winLose.transform, typeof(Image)).GetComponent<Image>();
		panel.winSprite = new Sprite { name = "win" };
		panel.loseSprite = new Sprite { name = "lose" };
		panel.HeaderText = AddLabel("Result", winLose.transform);
		panel.MoneyText = AddLabel("Total Coins", winLose.transform);
		panel.WonMoneyText = AddLabel("Won Coins", winLose.transform);
		panel.ButtonAds = AddButton("Watch Ad", winLose.transform, menu.ContinueGame);
		// The price passed here and the Price label under the button both read 100.
		panel.ButtonAmazon = AddButton("Buy", winLose.transform, () => menu.BuyRessurrrection(100));
		panel.AmazonPriceText = AddLabel("Price", panel.ButtonAmazon.transform, "100");
		AddButton("Revive", winLose.transform, panel.BuyRessurrection);
		AddButton("Continue", winLose.transform, menu.ContinueGame);
		AddButton("Restart", winLose.transform, menu.RestartGame);
		AddButton("Menu", winLose.transform, menu.OpenMenuAfterLose);

		var tutorialPanel = Make("Tutorial Screen", canvas);
		var tutorial = Make("TutorialController", null, typeof(TutorialController)).GetComponent<TutorialController>();
		tutorial.menuManager = menu;
		tutorial.playerController = player;
		tutorial.botController = main.botController;
		tutorial.eventText = AddLabel("Tutorial Text", tutorialPanel.transform);
		// The tutorial's continue button carries its own Image and label, so TutorialController
		// can change its sprite and text.
		var next = AddButton("Continue Button", tutorialPanel.transform, tutorial.NextStep);
		tutorial.continueButtonImage = next.gameObject.AddComponent<Image>();
		tutorial.continueButtonText = AddLabel("Label", next.transform, "CONTINUE");
		tutorial.continueSprite = new Sprite { name = "continue" };
		tutorial.playSprite = new Sprite { name = "play" };
		// The hints are listed in tutorial order: serve, punch, move.
		tutorial.panels = new List<TutorialPanel>
		{
			Hint(tutorialPanel, "Serve", "Tap the screen to serve."),
			Hint(tutorialPanel, "Punch", "Press a punch button as the ball comes down."),
			Hint(tutorialPanel, "Move", "Hold Left or Right to move; the bot returns from the wall."),
		};

		var shop = Make("Shop Screen", canvas);
		var shopController = menu.shopController = ShopScreen(shop.transform, out var shopCoins);
		// These buttons go through ShopController's actions, which do nothing until something
		// assigns them.
		AddButton("Continue", shop.transform, shopController.ContinueGame);
		AddButton("Menu", shop.transform, shopController.OpenMenu);
		var loading = Make("Loading Screen", canvas);
		AddLabel("Loading", loading.transform, "Loading...");

		// Pause, WinLose and Shop set timeScale to 0. Game, Tutorial and Loading keep the field's
		// default value.
		menu.panels = new List<Panel>
		{
			new Panel { state = MenuState.Game, gameObjects = new[] { game } },
			new Panel { state = MenuState.Pause, gameObjects = new[] { pause }, timeScale = 0f },
			new Panel { state = MenuState.WinLose, gameObjects = new[] { winLose }, timeScale = 0f },
			new Panel { state = MenuState.Tutorial, gameObjects = new[] { tutorialPanel } },
			new Panel { state = MenuState.Shop, gameObjects = new[] { shop }, timeScale = 0f },
			new Panel { state = MenuState.Loading, gameObjects = new[] { loading } },
		};
		// Only the shop's coin label is listed here. The in-game coin label is reached through
		// GameInterface.MoneyText instead.
		menu.moneyText = new[] { shopCoins };
		menu.loadingPanel = loading;

		var prefs = Make("PrefsController", null, typeof(PrefsController)).GetComponent<PrefsController>();
		prefs.mainCtrl = main;
		prefs.gameInterface = ui;
		prefs.tutorialController = tutorial;
	}

	/// <summary>
	/// The hint label reads "-&gt; " plus the step name, for example "-&gt; Serve". It starts
	/// hidden, and the panel lists it as the object to show for that step.
	/// </summary>
	private static TutorialPanel Hint(GameObject tutorialPanel, string name, string text)
	{
		var hint = AddLabel(name + " Hint", tutorialPanel.transform, "-> " + name).gameObject;
		hint.SetActive(false);
		return new TutorialPanel { text = text, viewedObjects = new[] { hint } };
	}

	/// <summary>
	/// A player's prefab. Its root's trigger boxes are the racket's reach: the low one from the
	/// floor, the high one above it, both in front of the player.
	/// </summary>
	private static Transform Character(string name, IEnumerable<string> skins)
	{
		// The body is kinematic and does not use gravity, so the physics never moves it.
		var root = Make(name, null, typeof(Rigidbody), typeof(Animator), typeof(TennisPlayer));
		root.GetComponent<Rigidbody>().isKinematic = true;
		root.GetComponent<Rigidbody>().useGravity = false;
		// The inning clip runs one second and has a CreateBall event at its halfway point.
		root.GetComponent<Animator>().AddClip("inning", Clip("inning", 1f, (0.5f, "CreateBall")));
		var player = root.GetComponent<TennisPlayer>();
		// The boxes are centred 0.4 along x and -0.5 along z, and each is 2 units wide and deep.
		// The high box spans y from 1.8 to 3.8 and the low box from 0 to 2.6, so they overlap
		// between 1.8 and 2.6.
		player.UpTrigger = Trigger(root, 2.8f, 2f);
		player.DownTrigger = Trigger(root, 1.3f, 2.6f);
		// The racket's materials follow Rackets and the body's follow the given skins, one entry
		// per name.
		player.racketCustomize = Customized("Racket", root.transform, Rackets);
		player.racketCustomize.gameObject.AddComponent<Racket>();
		player.racketCustomize.transform.localPosition = new Vector3(-0.4f, 1.2f, 0.3f);
		player.playerCustomize = Customized("Body", root.transform, skins);
		Make("Marker", root.transform, typeof(ParticleSystem));
		player.spriteMarker = Make("Sprite Marker", root.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		// The sprite marker starts hidden.
		player.spriteMarker.gameObject.SetActive(false);
		Make("Name", root.transform, typeof(TextMesh));
		player.ballPointInHand = Make("Ball Point", root.transform).transform;
		player.ballPointInHand.localPosition = new Vector3(-0.4f, 1.3f, 0.5f);
		return root.transform;
	}

	/// <summary>
	/// Each call adds another BoxCollider to the same root. The returned reference is the only
	/// thing that tells the two apart.
	/// </summary>
	private static BoxCollider Trigger(GameObject root, float height, float size)
	{
		var box = root.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0.4f, height, -0.5f);
		box.size = new Vector3(2f, size, 2f);
		return box;
	}

	/// <summary>
	/// Entry i of materialsForPlayer holds one material made from the i-th name, so indices follow
	/// the list's order.
	/// </summary>
	private static CustomizeMaterial Customized(string name, Transform parent, IEnumerable<string> materials)
	{
		var customize = Make(name, parent, typeof(MeshRenderer), typeof(CustomizeMaterial)).GetComponent<CustomizeMaterial>();
		customize.materialsForPlayer = materials.Select(m => new MaterialsArray { materials = new[] { new Material(m) } }).ToArray();
		return customize;
	}

	/// <summary>
	/// The ball's materials and its trail and sparks both follow Balls, so index i refers to the
	/// same ball type in each. Every trail and spark object starts hidden.
	/// </summary>
	private static Transform BallPrefab()
	{
		var ball = Make("Ball", null, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(AudioSource),
			typeof(BallController), typeof(CustomizeMaterial), typeof(CustomizeObjects));
		// The collider is a cube 0.2 units on each side.
		ball.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		ball.GetComponent<BallController>().wallSounds = new[] { new AudioClip { name = "wall" } };
		ball.GetComponent<BallController>().racketSounds = new[] { new AudioClip { name = "racket" } };
		ball.GetComponent<CustomizeMaterial>().materialsForPlayer = Balls.Select(b => new MaterialsArray { materials = new[] { new Material(b) } }).ToArray();
		ball.GetComponent<CustomizeObjects>().objects = Balls.Select(b => new ObjectsArray
		{
			trail = Make(b + " Trail", ball.transform, typeof(TrailRenderer)).GetComponent<TrailRenderer>(),
			particle = Make(b + " Sparks", ball.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
		}).ToArray();
		foreach (var entry in ball.GetComponent<CustomizeObjects>().objects)
		{
			entry.trail.gameObject.SetActive(false);
			entry.particle.gameObject.SetActive(false);
		}
		return ball.transform;
	}

	/// <summary>
	/// Only a lose box is a trigger and tagged LoseTrigger. The others are solid colliders on their
	/// named layer.
	/// </summary>
	private static GameObject Box(string name, string layer, Vector3 position, Vector3 size, bool lose)
	{
		var box = Make(name, null, typeof(BoxCollider));
		box.layer = LayerMask.NameToLayer(layer);
		box.transform.position = position;
		box.GetComponent<BoxCollider>().size = size;
		box.GetComponent<BoxCollider>().isTrigger = lose;
		if (lose) box.tag = "LoseTrigger";
		return box;
	}

	/// <summary>
	/// The test scene's fields are private, so they are set by name through SetField.
	/// </summary>
	private static void Test()
	{
		var screen = Make("Test", null, typeof(test));
		var component = screen.GetComponent<test>();
		var loadingPanel = Make("Loading Panel", screen.transform);
		AddLabel("Loading", loadingPanel.transform, "Loading...");
		SetField(component, "loadingPanel", loadingPanel);
		SetField(component, "charText", AddLabel("Characters", screen.transform));
		SetField(component, "bookId", "test");
		AddButton("Restart", screen.transform, component.Restart);
		AddButton("Reward", screen.transform, component.Reward);
	}

	/// <summary>
	/// Passing false to SetParent keeps the local position and rotation rather than the world ones.
	/// With a null parent the object stays at the root.
	/// </summary>
	private static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// The yaw turns the point about the vertical axis. At 180 degrees its forward direction faces
	/// -z.
	/// </summary>
	private static Transform Point(string name, Vector3 position, float yaw)
	{
		var point = Make(name).transform;
		point.position = position;
		point.rotation = Quaternion.Euler(0f, yaw, 0f);
		return point;
	}

	private static Text AddLabel(string name, Transform parent, string text = "")
	{
		var label = Make(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Zero listeners is allowed. The Facebook and hold buttons rely on that and get their
	/// behaviour another way.
	/// </summary>
	private static Button AddButton(string name, Transform parent, params UnityAction[] onClick)
	{
		var button = Make(name, parent, typeof(Button)).GetComponent<Button>();
		foreach (var call in onClick) button.onClick.AddListener(call);
		return button;
	}

	private static Button AddHoldButton(string name, Transform parent, Action press, Action release)
	{
		// Plain click listeners are not attached here; the press and release actions are stored in
		// HoldButtons instead.
		var button = AddButton(name, parent);
		// The indexer overwrites any entry already stored for the same object, instead of throwing
		// as Add would.
		HoldButtons[button.gameObject] = (press, release);
		return button;
	}

	private static AnimationClip Clip(string name, float length, params (float time, string method)[] events)
	{
		var clip = new AnimationClip { name = name, length = length };
		// Each event pairs a time in seconds with a method name, in the order given.
		foreach (var e in events) clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.method });
		return clip;
	}

	private static void SetField(object target, string field, object value)
	{
		// Only private or other non-public instance fields are searched. A public or absent field
		// makes GetField return null, and the call throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
