using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in a new engine world with its own persistentDataPath and PlayerPrefs, the start
/// program's build list, and the console's output kept; no script may throw.
/// </summary>
public abstract class World : IDisposable
{
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter log = new StringWriter();

	protected World()
	{
		Application.persistentDataPath = Directory.CreateTempSubdirectory("walltennis").FullName;
		Engine.Reset();
		UnityEngine.Random.InitState(7);
		Console.SetOut(log);
		Scenes.Register();
	}

	public void Dispose()
	{
		Console.SetOut(console);
		var errors = Engine.Exceptions.ToList();
		Engine.Reset();
		Directory.Delete(Application.persistentDataPath, true);
		Assert.Empty(errors);
	}

	protected string Log { get { return log.ToString(); } }

	protected static SaveCell Save { get { return SaveManager.Instance.saveCell; } }

	protected static MenuState State { get { return MenuManager.Instance.state; } }

	protected static void Run(params string[] commands)
	{
		foreach (var command in commands) Commands.Run(command);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static GameObject Visible(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
	}

	protected static string Label(string name)
	{
		return Visible(name).GetComponent<Text>().text;
	}

	/// <summary>
	/// The save as data.json holds it.
	/// </summary>
	protected static SaveCell SavedFile()
	{
		var file = ScriptableObject.CreateInstance<SaveCell>();
		JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.json")), file);
		return file;
	}

	protected static int[] States(SkinData[] rows) { return rows.Select(r => r.state).ToArray(); }
	protected static int[] States(RacketData[] rows) { return rows.Select(r => r.state).ToArray(); }
	protected static int[] States(BallData[] rows) { return rows.Select(r => r.state).ToArray(); }

	/// <summary>
	/// From the menu to a match as a male player, the tutorial already seen.
	/// </summary>
	protected static void StartMatch(string difficulty = "Training")
	{
		PlayerPrefs.SetInt("veiwTutorial", 1);
		Commands.Start();
		Run("click Play", "click Play", "click Male", "click Match", "click " + difficulty);
	}

	/// <summary>
	/// Serves and punches at the moment that sends the ball to the wall.
	/// </summary>
	protected static MainController Serve()
	{
		Run("tap", "wait 1.7", "click Up Punch");
		return Find<MainController>();
	}

	/// <summary>
	/// A script set up before it wakes, as a scene holds it.
	/// </summary>
	protected static T Make<T>(Action<T> setUp) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		var component = go.AddComponent<T>();
		setUp(component);
		go.SetActive(true);
		return component;
	}
}
