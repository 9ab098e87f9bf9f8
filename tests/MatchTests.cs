using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : World
{
	/// <summary>
	/// Gives the first TennisPlayer whose tag matches, or null when none does, as the tutorial test
	/// expects for "Enemy".
	/// </summary>
	private static TennisPlayer Tagged(string tag)
	{
		return UnityEngine.Object.FindObjectsOfType<TennisPlayer>().FirstOrDefault(p => p.CompareTag(tag));
	}

	/// <summary>
	/// Reads the name of the first shared material on the part's Renderer; a part without a
	/// Renderer, or with the default empty material array, throws instead of returning a name.
	/// </summary>
	private static string Skin(Component part)
	{
		return part.GetComponent<Renderer>().sharedMaterials[0].name;
	}

	[Fact]
	public void MatchIsSetUpFromThePrefsAndTheSave()
	{
		// Sets the tutorial key to 1, the value the tutorial test expects once the tutorial has
		// been completed.
		PlayerPrefs.SetInt("veiwTutorial", 1);
		Commands.Start();
		// Money is added first so the Max skin and Carbon racket can be picked; the asserts below
		// read those choices back from the materials.
		Run("debug addmoney 500", "click Play", "click Max", "click Rackets", "click Carbon",
			"click Play", "click Male", "click Match", "click Average");
		var player = Tagged("Player");
		var bot = Tagged("Enemy");
		Assert.Equal("Max", Skin(player.playerCustomize));
		Assert.Equal("Carbon", Skin(player.racketCustomize));
		Assert.Equal("Tom", Skin(bot.playerCustomize));
		Assert.Equal("PLAYER", player.botNameMesh.text);
		Assert.False(bot.botNameMesh.gameObject.activeSelf);
		Assert.Equal(Color.red, bot.spriteMarker.color);
		Assert.True(player.targetParticle.isPlaying);
		Assert.False(bot.targetParticle.isPlaying);
		Assert.Equal("Tap to screen for start", Label("Event Text"));
		Assert.False(Visible("Up Punch"));

		// The prize follows the difficulty picked: Average gives +250 here, the match StartMatch
		// sets up gives +150, and Unbeatable gives +400.
		Run("debug win");
		Assert.Equal("+250", Label("Won Coins"));
	}

	[Fact]
	public void BallAndBotWearTheirSkins()
	{
		PlayerPrefs.SetInt("veiwTutorial", 1);
		Commands.Start();
		Run("debug addmoney 500", "click Play", "click Balls", "click Fire", "click Play", "click Female", "click Match", "click Training");
		Assert.Equal("Ann", Skin(Tagged("Player").playerCustomize));
		Assert.Contains(Skin(Tagged("Enemy").racketCustomize), Scenes.Rackets);
		// The ball is looked for only after the serve tap and 0.6 s of play.
		Run("tap", "wait 0.6");
		var ball = Find<BallController>();
		Assert.Equal("Fire", Skin(ball));
		Assert.True(Visible("Fire Trail"));
		Assert.True(Visible("Fire Sparks").GetComponent<ParticleSystem>().isPlaying);
		Assert.False(Visible("Classic Trail"));
	}

	[Fact]
	public void ServeAndRallyGoToTheWallAndBack()
	{
		StartMatch();
		var main = Serve();
		Run("wait 0.2");
		Assert.Equal(RoundState.GAME_BOT, main.playState);
		// A z velocity below -10 shows the served ball heading fast toward negative z, the side
		// away from the player.
		Assert.True(Find<BallController>().GetComponent<Rigidbody>().velocity.z < -10f);
		Assert.False(Visible("Up Punch"));

		Run("wait 2.4");
		Assert.Equal(RoundState.GAME_PLAYER, main.playState);
		Assert.True(main.lastRacketPlayer.CompareTag("Enemy"));
		// The bot's z past the first idle point's z shows the bot has moved out to return the
		// ball.
		Assert.True(main.botController.botTransform.position.z > main.idlePoints[0].position.z);
		Run("wait 1", "click Down Punch", "wait 0.6");
		Assert.Equal(RoundState.GAME_BOT, main.playState);
	}

	[Fact]
	public void AMissedServeScoresForTheEnemyWhoServesNext()
	{
		StartMatch();
		// Tapping serves, and with no return in 3 s the enemy scores, as the labels and log then
		// show.
		Run("tap", "wait 3");
		Assert.Equal("1", Label("Enemy Points"));
		Assert.Equal("0", Label("Player Points"));
		Assert.Contains("text = Enemy has scored a point", Log);

		Run("wait 2");
		var main = Find<MainController>();
		// Two seconds after the point, the bot stands back at the start point's z and the player
		// on one of the idle points' x.
		Assert.Equal(main.startPoint.position.z, main.botController.botTransform.position.z);
		Assert.Contains(main.idlePoints, p => p.position.x == main.playerController.playerTransform.position.x);
		Run("tap", "wait 2.2");
		Assert.Equal(RoundState.GAME_PLAYER, main.playState);
	}

	[Fact]
	public void TwoBouncesInARallyLoseThePoint()
	{
		StartMatch();
		var main = Serve();
		var bounces = new List<int>();
		Find<BallController>().floorCollisionAction += bounces.Add;
		float z = main.playerController.playerTransform.position.z;
		// Holding Right for 0.5 s moves the player between 0.9 and 1.1 along z; the 0.9 s that
		// follows lets the rally reach the player's turn.
		Run("wait 1", "press Right", "wait 0.5", "release Right", "wait 0.9");
		Assert.InRange(main.playerController.playerTransform.position.z - z, 0.9f, 1.1f);
		Assert.Equal(RoundState.GAME_PLAYER, main.playState);
		Run("wait 2.5");
		// floorCollisionAction passes one value per bounce; the sequence 1, 1, 2 ends on a second
		// bounce within one rally, and that bounce gives the enemy the point.
		Assert.Equal(new[] { 1, 1, 2 }, bounces);
		Assert.Equal("1", Label("Enemy Points"));
	}

	[Fact]
	public void WinningShowsTheWinPanelWithThePrize()
	{
		StartMatch();
		Run("debug win");
		Assert.Equal(MenuState.WinLose, State);
		// The win panel stops time: timeScale is 0 while it shows.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("WIN", Label("Result"));
		Assert.Equal("+150", Label("Won Coins"));
		Assert.Equal("150", Label("Total Coins"));
		Assert.False(Visible("Watch Ad"));
		Assert.Contains("Ads: show win", Log);
		// The save holds 150, exactly the prize, since no other money was added in this test.
		Assert.Equal(150, SavedFile().MONEY);

		Run("click Continue");
		Assert.Equal(MenuState.Game, State);
		Assert.Contains("Analytics: Reward RESSURRECTION Earned", Log);
		// The AudioListener is off right after Continue and back on within 5 s of game time.
		Assert.False(Camera.main.GetComponent<AudioListener>().enabled);
		Run("wait 5");
		Assert.True(Camera.main.GetComponent<AudioListener>().enabled);
		Assert.Equal("150", Label("Coins"));
	}

	[Fact]
	public void ElevenEnemyPointsLoseTheMatchWithNoPrize()
	{
		StartMatch("Unbeatable");
		// Eleven serves with no return, 7 s apart, give the enemy 11 points and the match, with a
		// prize of +0.
		for (int point = 0; point < 11; point++) Run("tap", "wait 7");
		Assert.Equal("11", Find<GameInterface>().EnemyPointsText.text);
		Assert.Equal("LOSE", Label("Result"));
		Assert.Equal("+0", Label("Won Coins"));
		Assert.Contains("Ads: show lose", Log);
		Run("debug win");
		Assert.Equal("+400", Label("Won Coins"));
	}

	[Fact]
	public void TutorialStepsItsPanelsThenPlaysWithoutBotOrPoints()
	{
		Commands.Start();
		Run("click Play", "click Play", "click Male", "click Tutorial");
		Assert.Equal("game", SceneManager.GetActiveScene().name);
		Assert.Equal(MenuState.Tutorial, State);
		Assert.Equal("Tap the screen to serve.", Label("Tutorial Text"));
		Assert.True(Visible("Serve Hint"));
		Run("tap", "wait 1");
		var main = Find<MainController>();
		Assert.Equal(RoundState.PREPARE, main.playState);

		Run("click CONTINUE");
		Assert.False(Visible("Serve Hint"));
		Run("click CONTINUE");
		Assert.Equal("PLAY", Label("Label"));
		Run("click PLAY");
		Assert.Equal(MenuState.Game, State);
		Assert.Equal(1, PlayerPrefs.GetInt("veiwTutorial"));
		Assert.Null(Tagged("Enemy"));
		Assert.False(Visible("Player Points Panel"));

		Serve();
		Run("wait 1");
		Assert.Null(main.lastRacketPlayer);
		Run("wait 3");
		Assert.Equal(RoundState.END_ROUND, main.playState);
		Assert.Equal("0", main.gameInterface.PlayerPointsText.text);
	}

	[Fact]
	public void PauseShopAndRestartInTheGame()
	{
		StartMatch();
		Run("click Pause");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Ads: show pause", Log);
		// Resuming and tapping after 0.1 s leaves the round in PREPARE; only the next tap moves it
		// to INNING.
		Run("tap", "click Resume", "wait 0.1", "tap", "wait 0.5");
		Assert.Equal(RoundState.PREPARE, Find<MainController>().playState);
		Assert.Contains("Analytics: Tap Resume PW", Log);
		Run("tap", "wait 0.1");
		Assert.Equal(RoundState.INNING, Find<MainController>().playState);

		Run("click Shop");
		Assert.Equal(MenuState.Shop, State);
		Assert.Contains("Ads: pause interval ad", Log);
		Run("click Continue");
		Assert.Equal(MenuState.Game, State);
		Assert.Contains("Ads: start interval ad", Log);

		var before = Find<MainController>();
		Run("click Pause", "click More Games", "click Restart");
		Assert.Contains("Analytics: Tap More Games PW", Log);
		Assert.NotEqual(before, Find<MainController>());
		Assert.Equal(MenuState.Game, State);

		// The 0.1 s wait lets the queued Destroy take effect at the end of the frame, so the pause
		// is then opened with the ads object already gone.
		UnityEngine.Object.Destroy(AdsManager.Instance.gameObject);
		Run("wait 0.1", "click Pause");
		Assert.Equal(MenuState.Pause, State);
	}

	[Fact]
	public void LeavingAndClearingFromTheGame()
	{
		StartMatch();
		Run("debug addmoney 80");
		Assert.Equal("80", Label("Coins"));
		Run("click Pause", "click Clear Data");
		Assert.Equal(0, SavedFile().MONEY);

		var before = Find<MainController>();
		// The scene is reloaded between 2.9 and 3.1 s after Delete All: the same MainController is
		// still found at 2.9 s, and a new one at 3.1 s.
		Run("click Delete All", "wait 2.9");
		Assert.Equal(before, Find<MainController>());
		Run("wait 0.2");
		Assert.NotEqual(before, Find<MainController>());

		Run("click Pause", "click Menu", "wait 2.1");
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Equal(MenuState.Shop, State);
		Run("click Play", "click Male", "click Match", "click Training");
		Assert.Equal(MenuState.Game, State);

		Run("debug clearprefs", "wait 0.1");
		Assert.Equal(MenuState.FirstScreen, State);
		Assert.False(PlayerPrefs.HasKey("veiwTutorial"));
		// After the prefs are cleared, the save again lists 6 skins.
		Assert.Equal(6, Save.skins.Length);
	}

	[Fact]
	public void CameraFollowsDampedAndStopsShortOfTheWall()
	{
		StartMatch();
		var camera = Find<SmoothFollow>();
		float x = camera.transform.position.x;
		Run("wait 0.02");
		// One 0.02 s step covers 4% of the gap to 6.45, checked to two decimals: from x = 10 the
		// camera would move about 0.142, to roughly 9.858.
		Assert.Equal(0.04f, (x - camera.transform.position.x) / (x - 6.45f), 2);
		Run("wait 5");
		// After 5 s, x has settled between 6.3 and 6.6.
		Assert.InRange(camera.transform.position.x, 6.3f, 6.6f);

		// With wall clipping off, the camera follows the target's new z of 8 fully: within 4.2 to
		// 4.6 after one step, and 8 to one decimal after 5 s.
		camera.useWallClip = false;
		camera.target.position = new Vector3(0f, 4f, 8f);
		Run("wait 0.02");
		Assert.InRange(camera.transform.position.z, 4.2f, 4.6f);
		Run("wait 5");
		Assert.Equal(8f, camera.transform.position.z, 1);
	}
}
