/*
 * Drives the menu scene through the World base class: each test starts the program with
 * Commands.Start, feeds it text commands such as clicks, waits and debug money, then checks the
 * menu state, PlayerPrefs, the in-memory save and the data.json file in the per-test data folder.
 * Some tests write data.json before starting, to show how an existing save is merged with the item
 * sheets. The shop tests show what a row's state means: 0 not owned, 1 owned, 2 selected.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
	[Fact]
	public void LoadingMakesThePersistentManagersOnceAndOpensTheMenu()
	{
		Commands.Start();
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Equal(MenuState.FirstScreen, State);
		// Starting alone creates the PlayerPrefs file in the data folder; nothing has to be saved
		// first.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerprefs.json")));

		// Reloading the menu must not add a second copy of any persistent manager, so each is
		// expected exactly once.
		Run("scene loading", "wait 0.1");
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SaveManager>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MoneyController>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AdsManager>());
	}

	[Fact]
	public void FirstRunFillsTheSaveFromTheSheetsAndTheNextRunReadsItBack()
	{
		Commands.Start();
		Assert.Equal(Scenes.Skins, Save.skins.Select(s => s.name));
		// A fresh save gets one selected row per group of three skins (the first of each gender)
		// and the first racket and ball selected.
		Assert.Equal(new[] { 2, 0, 0, 2, 0, 0 }, States(Save.skins));
		Assert.Equal(new[] { 2, 0, 0 }, States(Save.rackets));
		Assert.Equal(new[] { 2, 0, 0 }, States(Save.balls));
		// Setting by name works only for a field the save holds: MONEY returns true, while GEMS
		// returns false and reads back as 0.
		Assert.True(SaveManager.Instance.SetIntValueByName("MONEY", 42));
		Assert.False(SaveManager.Instance.SetIntValueByName("GEMS", 1));
		Assert.Equal(0, SaveManager.Instance.GetValueByName("GEMS"));
		SaveManager.Instance.SaveData();

		// Resetting the engine keeps persistentDataPath, so the second start reads the data.json
		// written just before.
		Engine.Reset();
		Scenes.Register();
		Commands.Start();
		Assert.Equal(42, SaveManager.Instance.GetValueByName("MONEY"));
		Assert.Equal(42, MoneyController.Instance.Money);
		Assert.Equal(6, Save.skins.Length);

		// ClearData empties the skins in memory, deletes the openShop key and rewrites the file
		// with zero money and no balls.
		SaveManager.Instance.ClearData();
		Assert.Empty(Save.skins);
		Assert.False(PlayerPrefs.HasKey("openShop"));
		Assert.Equal(0, SavedFile().MONEY);
		Assert.Empty(SavedFile().balls);
	}

	[Fact]
	public void AFilledSaveIsLeftAlone()
	{
		// Builds six rows with gender i/3, that is 0,0,0,1,1,1, and state 2 only for index 1, so a
		// save already filled is expected back unchanged as {1,2,1,1,1,1}.
		var rows = string.Join(",", Scenes.Skins.Select((n, i) => "{\"name\":\"" + n + "\",\"gender\":" + (i / 3) + ",\"state\":" + (i == 1 ? 2 : 1) + "}"));
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "data.json"), "{\"MONEY\":5,\"skins\":[" + rows + "]}");
		Commands.Start();
		Assert.Equal(new[] { 1, 2, 1, 1, 1, 1 }, States(Save.skins));
		// The file holds no racket rows, so rackets still get their default {2,0,0}.
		Assert.Equal(new[] { 2, 0, 0 }, States(Save.rackets));
		Assert.Equal("5", Label("Coins"));
	}

	[Fact]
	public void MoneyIsSavedShownAndNeverBelowZero()
	{
		Commands.Start();
		Run("debug addmoney 30");
		Assert.Equal("30", Label("Coins"));
		// Subtracting 50 from 30 stops at 0 in the controller, the save and the label alike.
		MoneyController.Instance.AddMoney(-50);
		Assert.Equal(0, MoneyController.Instance.Money);
		Assert.Equal(0, Save.MONEY);
		Assert.Equal("0", Label("Coins"));

		Run("debug addmoney 100");
		// With 100 coins a price of 101 is refused and the money stays, while a price of exactly
		// 100 goes through to 0.
		Assert.False(MoneyController.Instance.BuyItem(101));
		Assert.Equal(100, MoneyController.Instance.Money);
		Assert.True(MoneyController.Instance.BuyItem(100));
		Assert.Equal(0, Save.MONEY);
		MoneyController.Instance.AddMoney(70);
		MoneyController.Instance.ClearMoney();
		Assert.Equal("0", Label("Coins"));
		Assert.Equal(0, SavedFile().MONEY);
	}

	[Fact]
	public void SetupScreensStoreTheChoicesAndStartTheGame()
	{
		Commands.Start();
		Run("click Play");
		Assert.Equal(MenuState.Shop, State);
		// The first Play leads to the shop and the second to gender choice; Female is stored as 0.
		Run("click Play", "click Female");
		Assert.Equal(MenuState.GameMode, State);
		Assert.Equal(0, PlayerPrefs.GetInt("gender"));
		Run("click Match");
		Assert.Equal(0, PlayerPrefs.GetInt("isTutorial"));
		// Back from the difficulty screen returns to GameMode, so Match has to be clicked again.
		Run("click Back");
		Assert.Equal(MenuState.GameMode, State);
		// Unbeatable is stored as 2 and loads the game scene at once.
		Run("click Match", "click Unbeatable");
		Assert.Equal(2, PlayerPrefs.GetInt("difficulty"));
		Assert.Equal("game", SceneManager.GetActiveScene().name);
		Assert.Contains("Analytics: Close Shop", Log);
	}

	[Fact]
	public void PanelsStepWithinTheirListAndDifficultyIsClamped()
	{
		Commands.Start();
		var menu = MenuManager.Instance;
		// PrevPanel on the first panel and NextPanel on Loading both stay put, so stepping never
		// leaves the panel list; Quest comes just before Loading.
		menu.PrevPanel();
		Assert.Equal(MenuState.FirstScreen, State);
		menu.SetMenuState(MenuState.Loading);
		menu.NextPanel();
		Assert.Equal(MenuState.Loading, State);
		menu.PrevPanel();
		Assert.Equal(MenuState.Quest, State);
		Assert.True(Visible("Quest Screen"));
		Assert.False(Visible("Loading Screen"));

		// A difficulty of 5 is above the highest, so 2 is stored.
		Find<PlayParameters>().SetDifficulty(5);
		Assert.Equal(2, PlayerPrefs.GetInt("difficulty"));
	}

	[Fact]
	public void QuestsAndMenuEvents()
	{
		Commands.Start();
		Run("click Quests");
		Assert.Equal(MenuState.Quest, State);
		// Close returns from quests, and More Games and Rate only log analytics without leaving
		// the first screen.
		Run("click Close", "click More Games", "click Rate");
		Assert.Equal(MenuState.FirstScreen, State);
		Assert.Contains("Analytics: Tap More Games MM", Log);
		Assert.Contains("Analytics: Tap Rate Game MM", Log);
	}

	[Fact]
	public void ShopsBuyWithCoinsAndSelectOwnedSkins()
	{
		Commands.Start();
		Run("debug addmoney 400", "click Play");
		var shop = Find<SkinsShop>();
		Assert.Equal(6, shop.shopItemsDictionary.Count);
		Assert.NotNull(shop.shopItemsDictionary["Tom"].itemImage.texture);
		Assert.False(Visible("Rackets Tab"));

		// Max costs 300 here: 400 coins become 100, Max becomes selected (2) and Tom, the former
		// selection, drops to owned (1).
		Run("click Max");
		Assert.Equal(100, MoneyController.Instance.Money);
		Assert.Equal(new[] { 1, 2, 0, 2, 0, 0 }, States(Save.skins));
		Assert.Contains("Firebase: Buy Item = Max", Log);
		Assert.Contains("Ads: show buyitem", Log);
		Assert.False(shop.shopItemsDictionary["Tom"].selectedMark.activeSelf);

		// Leo is neither owned nor affordable with 100 coins, so nothing changes.
		Run("click Leo");
		Assert.Equal(100, MoneyController.Instance.Money);
		Assert.Equal(0, Save.skins[2].state);

		// Tom is owned, so the click selects him without charging, and the selection is written to
		// data.json straight away.
		Run("click Tom");
		Assert.Equal(new[] { 2, 1, 0, 2, 0, 0 }, States(Save.skins));
		Assert.Equal(new[] { 2, 1, 0, 2, 0, 0 }, States(SavedFile().skins));

		Run("click Back");
		Assert.Equal(MenuState.FirstScreen, State);
	}

	[Fact]
	public void RacketAndBallShopsKeepOneSelectedRowInTheSave()
	{
		Commands.Start();
		Run("debug addmoney 700", "click Play", "click Rackets");
		Assert.True(Visible("Rackets Tab"));
		Assert.False(Visible("Skins Tab"));
		// The first Carbon click buys and selects it, and the second, on an owned row, only
		// selects.
		Run("click Carbon", "click Carbon");
		Assert.Equal(new[] { 1, 2, 0 }, States(Save.rackets));
		Assert.Contains("Analytics: Buy Item = Carbon", Log);
		Run("click Wood");
		Assert.Equal(new[] { 2, 1, 0 }, States(Save.rackets));

		// Ice is bought and selected, Classic is selected again, and Fire cannot be paid from the
		// 50 coins left, so the balls end as {2,0,1}.
		Run("click Balls", "click Ice", "click Classic", "click Classic", "click Fire");
		Assert.Equal(new[] { 2, 0, 1 }, States(Save.balls));
		Assert.Equal(new[] { 2, 0, 1 }, States(SavedFile().balls));
		Assert.Equal(50, MoneyController.Instance.Money);
	}

	[Fact]
	public void ShopsTakeASaveWithNoSelectedRowOrFewerRowsThanTheSheets()
	{
		// The file has five skins instead of six and no selected racket or ball, and some rows
		// lack a state, which then reads as 0.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "data.json"), @"{""MONEY"":1000,
			""skins"":[{""name"":""Tom"",""state"":1},{""name"":""Max""},{""name"":""Leo""},{""name"":""Ann"",""gender"":1,""state"":2},{""name"":""Kate"",""gender"":1}],
			""rackets"":[{""name"":""Wood"",""state"":1},{""name"":""Carbon""}],
			""balls"":[{""name"":""Classic"",""state"":1},{""name"":""Fire""},{""name"":""Ice""}]}");
		Commands.Start();
		Run("click Play", "click Max", "click Rackets", "click Titan", "click Balls", "click Classic");
		Assert.Equal(100, MoneyController.Instance.Money);
		// The missing sixth skin row is added, the Titan racket is bought and selected, and the
		// Classic ball becomes selected; 1000 coins minus 900 leaves 100.
		Assert.Equal(new[] { 1, 2, 0, 2, 0, 0 }, States(SavedFile().skins));
		Assert.Equal(new[] { 1, 0, 2 }, States(SavedFile().rackets));
		Assert.Equal(new[] { 2, 0, 0 }, States(SavedFile().balls));
	}

	[Fact]
	public void SettingsStoreTheSlidersAndToggleSound()
	{
		Commands.Start();
		// A sound volume of 0.05 still shows the sound-on sprite.
		Run("click Settings", "slide Sound 0.05", "slide Music 0.5");
		Assert.Equal(0.05f, PlayerPrefs.GetFloat("soundVolume"), 3);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("musicVolume"), 3);
		var sound = Visible("Sound Button").GetComponent<Image>();
		Assert.Equal("sound on", sound.sprite.name);

		// The toggles are expected to go 0.05, then 1, then 0, with the sprites switched to their
		// off images.
		Run("click Sound Button");
		Assert.Equal(1f, PlayerPrefs.GetFloat("soundVolume"));
		Run("click Sound Button", "click Music Button");
		Assert.Equal(0f, PlayerPrefs.GetFloat("soundVolume"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("musicVolume"));
		Assert.Equal("sound off", sound.sprite.name);
		Assert.Equal("music off", Visible("Music Button").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void LicensePanelOpensClosesAndClosesForTheShop()
	{
		Commands.Start();
		Run("click License");
		Assert.True(Visible("License Panel"));
		// Opening the licence panel hides the License button itself.
		Assert.False(Visible("License"));
		Assert.Equal("Fonts, sounds and libraries are used under their own licences.", Label("License Text"));
		Run("click Close License");
		Assert.False(Visible("License Panel"));
		// Going to the shop closes an open licence panel.
		Run("click License", "click Play");
		Assert.False(Visible("License Panel"));
	}

	[Fact]
	public void AnalyticsButtonsReachTheAnalyticsService()
	{
		Commands.Start();
		Run("click Facebook", "click Share");
		Assert.Contains("Analytics: Tap Facebook", Log);
		Assert.Contains("Analytics: Tap Share", Log);
	}

	[Fact]
	public void TestScreenShowsTheShippedCharactersAndRestarts()
	{
		Commands.Start();
		SceneManager.LoadScene("test");
		Engine.Frame();
		// The loading panel is up on the first frame and gone after 0.02 s, when the character
		// list is filled from the file.
		Assert.True(Visible("Loading Panel"));
		Run("wait 0.02");
		Assert.False(Visible("Loading Panel"));
		var text = Label("Characters");
		Assert.StartsWith("Загрузка данных..\nНе загружены данные по Crosspromo и Youtube\n", text);
		Assert.Contains("Загружены данные из <b>файла</b>\n0 - Knight (30) <color=red>100</color>\n1 - Archer (24)", text);
		// Reward replaces the whole text rather than appending to it.
		Run("click Reward");
		Assert.Equal("Reward\n", Label("Characters"));
		Run("click Restart", "wait 0.1");
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void MenuCharacterShowsDropsAndCatchesItsBall()
	{
		Commands.Start();
		var hand = Visible("Hand").transform;
		// The ball is spawned in the hand by 0.4 s, dropped by 1.2 s to more than one unit below
		// the hand, and caught back onto it by 1.8 s with zero local offset.
		Run("wait 0.4");
		var ball = Visible("Menu Ball(Clone)").transform;
		Assert.Equal(hand, ball.parent);
		Run("wait 0.8");
		Assert.Null(ball.parent);
		Assert.True(hand.position.y - ball.position.y > 1f);
		Run("wait 0.6");
		Assert.Equal(hand, ball.parent);
		Assert.Equal(0f, ball.localPosition.magnitude);
	}
}
