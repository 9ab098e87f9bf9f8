/*
 * Exercises single scripts outside any scene. Make builds each component on an inactive object,
 * applies the setup and then activates it, so Awake sees the fields; the test then steps Engine
 * frames or timed runs and checks the result. Ball and Triggers assemble the collider pieces
 * several tests share, and Window samples a trigger every 0.02 s to find when it was enabled.
 * Since time advances in frames, timings are checked as bounds or as values rounded to one
 * decimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SDKConfiguration;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PartsTests : World
{
	[Fact]
	public void DragPanelGivesTheDragOnceAndZeroWhenItStops()
	{
		var panel = Make<ControlsPanel>(p => { });
		// The drags move by (100,-100) and then by (116,0); after one frame the vector is expected
		// at x -1 and y 100*5/1080, about 0.463.
		panel.PointerDown(new PointerEventData { position = new Vector2(500f, 500f) });
		panel.Drag(new PointerEventData { position = new Vector2(600f, 400f) });
		panel.Drag(new PointerEventData { position = new Vector2(716f, 400f) });
		Assert.True(panel.active);
		Engine.Frame();
		Assert.Equal(-1f, panel.currentVector.x, 3);
		Assert.Equal(100f * 5f / 1080f, panel.currentVector.y, 3);
		// The next frame without a drag gives zero, so each drag is reported only once.
		Engine.Frame();
		Assert.Equal(0f, panel.currentVector.magnitude);
		panel.PointerExit(new PointerEventData());
		Assert.False(panel.active);
	}

	[Fact]
	public void UpgradeRowShowsLevelAndPriceUntilTheLastLevel()
	{
		var buy = new GameObject("Buy");
		var price = new GameObject("Price", typeof(Text)).GetComponent<Text>();
		var row = Make<UpgradableAbility>(a =>
		{
			a.buyButton = buy;
			a.priceText = price;
			a.bar = a.gameObject.AddComponent<Bar>();
		});
		var taps = new List<UpgradableAbility>();
		row.UpgradeEvent += taps.Add;
		// At level 1 of three prices, the bar shows one filled segment and the price shows the
		// next level's 20.
		row.SetAbility(new[] { 10, 20, 40 }, 1);
		Assert.Equal(1, row.bar.Fill);
		Assert.Equal(1, row.bar.GetComponentsInChildren<Transform>().Length - 1);
		Assert.Equal("20", price.text);
		// A tap only raises UpgradeEvent with the row; the level changes only through
		// UpgradeAbility.
		row.TapToUpgrade();
		Assert.Equal(new[] { row }, taps);

		row.UpgradeAbility();
		Assert.Equal("40", price.text);
		// At the last level the bar is full at 3 and the buy button and price are hidden.
		row.UpgradeAbility();
		Assert.Equal(3, row.bar.Fill);
		Assert.False(buy.activeSelf);
		Assert.False(price.gameObject.activeSelf);
	}

	[Fact]
	public void BoostsCountDownFromInitAndEnd()
	{
		foreach (var boost in new Boost[] { ScriptableObject.CreateInstance<HealthBoost>(), ScriptableObject.CreateInstance<StaminaBoost>(), ScriptableObject.CreateInstance<DamageBoost>() })
		{
			var totem = ScriptableObject.CreateInstance<TotemTemplate>();
			totem.boostTemplate = boost;
			boost.time = 2.5f;
			// The totem points at the same boost instance, so Init through it sets
			// boost.currentTimer to 2.5.
			totem.boostTemplate.Init();
			boost.CheckBoost();
			boost.CheckBoost();
			// Each check subtracts one: 2.5, 1.5, then 0.5; the third check stops at 0 instead of
			// going to -0.5, and later checks keep it there.
			Assert.Equal(0.5f, boost.currentTimer, 3);
			boost.CheckBoost();
			Assert.Equal(0f, boost.currentTimer);
			boost.CheckBoost();
			Assert.Equal(0f, boost.currentTimer);
			boost.Init();
			Assert.Equal(2.5f, boost.currentTimer);
		}
	}

	[Fact]
	public void SceneHelpersMakeParentAndRemoveObjects()
	{
		var kept = Engine.MakeAsset(() => new GameObject("Manager"));
		var spawns = Engine.MakeAsset(() => new[] { new GameObject("Spawn A"), new GameObject("Spawn B") });
		// Two initializers share the same prefab, yet only one Manager clone is expected; two
		// Spawn objects appear, and both initializers are gone after a frame.
		for (int i = 0; i < 2; i++) Make<WorldInit>(w => { w.dontDestroyOnLoadPrefabs = new[] { kept }; w.randomSpawn = spawns; });
		Engine.Frame();
		var names = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.name).ToList();
		Assert.Single(names, "Manager(Clone)");
		Assert.Equal(2, names.Count(n => n.StartsWith("Spawn")));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<WorldInit>());

		var wall = Engine.MakeAsset(() => new GameObject("Wall"));
		wall.transform.position = new Vector3(3f, 0f, 0f);
		// The loader spawns the wall on its first frame, not on wake, parented to itself and
		// keeping the asset's x of 3.
		var loader = Make<ObjectsLoader>(l => l.locationObjects = new[] { wall });
		Assert.False(Visible("Wall(Clone)"));
		Engine.Frame();
		Assert.Equal(loader.transform, Visible("Wall(Clone)").transform.parent);
		Assert.Equal(3f, Visible("Wall(Clone)").transform.position.x);

		var effect = Make<ObjectDestroyer>(d => d.time = 0.5f);
		// With a time of 0.5 the object still exists at 0.4 s and is destroyed by 0.6 s.
		Engine.Run(0.4f);
		Assert.True(effect);
		Engine.Run(0.2f);
		Assert.False(effect);
	}

	[Fact]
	public void LocationSdkStartsOnceOnlyWithAKey()
	{
		Make<CuebiqInit>(c => { });
		// Without a key the event reaches no native call.
		ARMounted.DispatchEvent("StartAgeDependentPlugins");
		Assert.DoesNotContain("CallStatic", Log);

		SDKInfo.SetKey("NxIddHrUE2909vz61688247FBVsVTyx", "a-key");
		Make<CuebiqInit>(c => { });
		// Two dispatches, with two listeners present, still give exactly one initialize call.
		ARMounted.DispatchEvent("StartAgeDependentPlugins");
		ARMounted.DispatchEvent("StartAgeDependentPlugins");
		Assert.Single(Log.Split('\n'), l => l.Contains("CallStatic(initialize, 2 args)"));
	}

	/// <summary>
	/// A ball and a floor and lose area, as the court holds them.
	/// </summary>
	private static BallController Ball(float height, out List<float> bounces)
	{
		// The floor's top face lies at y 0, since its box is one unit high and centred at -0.5.
		var floor = new GameObject("Floor", typeof(BoxCollider));
		floor.layer = LayerMask.NameToLayer("Floor");
		floor.GetComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		var ball = Make<BallController>(b =>
		{
			b.gameObject.AddComponent<Rigidbody>();
			b.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			b.transform.position = new Vector3(0f, height, 0f);
		});
		var times = bounces = new List<float>();
		ball.floorCollisionAction += n => times.Add(Time.time);
		return ball;
	}

	[Fact]
	public void FloorBouncesCountAtMostOnceASecond()
	{
		var ball = Ball(1f, out var bounces);
		var body = ball.GetComponent<Rigidbody>();
		int hits = 0;
		// A bounce counts as a frame where the vertical velocity turns from falling to rising.
		for (int frame = 0; frame < 150; frame++)
		{
			float falling = body.velocity.y;
			Engine.Frame();
			if (falling < 0f && body.velocity.y > 0f) hits++;
		}
		Assert.Equal(bounces.Count, ball.collisionNumbers);
		// The ball's own count must match its events and stay below the physical bounces, with at
		// least 1 s between reported bounces.
		Assert.InRange(bounces.Count, 2, hits - 1);
		Assert.All(bounces.Zip(bounces.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= 1f));
	}

	[Fact]
	public void LoseAreaCountsOnlyAfterThreeSecondsInside()
	{
		var area = new GameObject("Lose Area", typeof(BoxCollider));
		area.tag = "LoseTrigger";
		area.GetComponent<BoxCollider>().isTrigger = true;
		area.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 10f);
		var ball = Ball(1f, out _);
		int lost = 0;
		ball.enterLoseAreaAction += () => lost++;
		// The trigger box covers the ball; 2.9 s inside reports nothing, and 3.1 s reports once.
		Engine.Run(2.9f);
		Assert.Equal(0, lost);
		Engine.Run(0.2f);
		Assert.Equal(1, lost);

		// Leaving for one frame restarts the timer, so two seconds inside followed by leaving
		// again adds no report.
		ball.transform.position = new Vector3(0f, 1f, 20f);
		Engine.Frame();
		ball.transform.position = new Vector3(0f, 1f, 0f);
		Engine.Run(2f);
		ball.transform.position = new Vector3(0f, 1f, 20f);
		Engine.Run(2f);
		Assert.Equal(1, lost);
	}

	private static TennisPlayer Triggers()
	{
		return Make<TennisPlayer>(t =>
		{
			t.UpTrigger = t.gameObject.AddComponent<BoxCollider>();
			t.DownTrigger = t.gameObject.AddComponent<BoxCollider>();
		});
	}

	/// <summary>
	/// When the trigger was first and last seen open, in seconds from now.
	/// </summary>
	private static (double, double) Window(Collider trigger, float seconds)
	{
		var open = new List<float>();
		// Times step by 0.02 s from 0.02, and only frames with the trigger enabled are kept; an
		// empty list would make First throw.
		for (float t = 0.02f; t < seconds; t += 0.02f)
		{
			Engine.Frame();
			if (trigger.enabled) open.Add(t);
		}
		return (Math.Round(open.First(), 1), Math.Round(open.Last(), 1));
	}

	[Theory]
	[InlineData(GameDifficulty.TRAINING, 0.1, 0.9, 1.8, 2.2)]
	[InlineData(GameDifficulty.UNBEATABLE, 0.3, 0.7, 1.6, 2.4)]
	public void HitWindowsNarrowWithDifficulty(GameDifficulty difficulty, double playerStart, double playerEnd, double botStart, double botEnd)
	{
		var tennis = Triggers();
		var player = Make<PlayerController>(p => p.tennisCtrl = tennis);
		player.SetDifficulty(difficulty);
		player.ActivateUpperPunch();
		// The player's window shrinks from 0.1–0.9 s to 0.3–0.7 s with difficulty, while the bot's
		// grows from 1.8–2.2 s to 1.6–2.4 s.
		Assert.Equal((playerStart, playerEnd), Window(tennis.UpTrigger, 1.2f));

		tennis = Triggers();
		var bot = Make<BotController>(b => { b.tennisCtrl = tennis; b.botAnimator = b.gameObject.AddComponent<Animator>(); });
		bot.SetDifficulty(difficulty);
		bot.ThrowBall();
		Assert.Equal((botStart, botEnd), Window(tennis.UpTrigger, 3f));
	}

	[Fact]
	public void APunchLocksInputForItsOwnClip()
	{
		var tennis = Triggers();
		var player = Make<PlayerController>(p =>
		{
			p.tennisCtrl = tennis;
			p.UpPunchAnimation = new AnimationClip { length = 2f };
			p.DownPunchAnimation = new AnimationClip { length = 1f };
		});
		player.SetDifficulty(GameDifficulty.TRAINING);
		player.ActivateUpperPunch();
		// A down punch asked for 1 s into the 2 s up punch leaves the down trigger closed at 1.3
		// s; asked again at 1.5 s, it is open by 1.8 s.
		Engine.Run(1f);
		player.ActivateDownPunch();
		Engine.Run(0.3f);
		Assert.False(tennis.DownTrigger.enabled);
		Engine.Run(0.2f);
		player.ActivateDownPunch();
		Engine.Run(0.3f);
		Assert.True(tennis.DownTrigger.enabled);
	}

	[Fact]
	public void BotSwingsLowForALowBallAndHighForAHighOne()
	{
		foreach (var height in new[] { 1f, 3f })
		{
			var tennis = Triggers();
			var bot = Make<BotController>(b =>
			{
				b.tennisCtrl = tennis;
				b.botAnimator = b.gameObject.AddComponent<Animator>();
				b.botTransform = b.transform;
				b.transform.position = new Vector3(0f, 0f, 5f);
			});
			// The bot stands at z 5 and the ball at z 1.5; a ball below the height of 2 should
			// open the down trigger within 0.3 s, and one above it the up trigger.
			bot.downTriggerHeight = 2f;
			bot.SetDifficulty(GameDifficulty.UNBEATABLE);
			var ball = Make<BallController>(b => b.transform.position = new Vector3(0f, height, 1.5f));
			bot.SetBall(ball);
			bot.SetBallChecking(true);
			Engine.Run(0.3f);
			Assert.Equal(height < 2f, tennis.DownTrigger.enabled);
			Assert.Equal(height > 2f, tennis.UpTrigger.enabled);
		}
	}
}
