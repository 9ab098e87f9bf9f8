using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Typed commands, one a line, fed in as a player's touches and presses. Each command but `wait`
/// and `show` is followed by one frame.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Loads scene 0 and lets it run until the menu is up; the SDK's age gate raises its event once.
	/// </summary>
	public static void Start()
	{
		SceneManager.LoadScene(0);
		Engine.Frame();
		SDKConfiguration.ARMounted.DispatchEvent("StartAgeDependentPlugins");
		Engine.Run(0.1f);
	}

	public static void Run(string line)
	{
		var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string rest = string.Join(" ", words.Skip(1));
		switch (words[0].ToLowerInvariant())
		{
			case "click":
				var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.enabled && Named(b.gameObject, rest));
				if (button) Engine.Invoke(button.onClick.Invoke);
				else Console.WriteLine("No visible button: " + rest);
				break;
			case "press":
			case "release":
				var hold = Scenes.HoldButtons.FirstOrDefault(h => h.Key && h.Key.activeInHierarchy && Named(h.Key, rest));
				if (!hold.Key) Console.WriteLine("No visible hold button: " + rest);
				else Engine.Invoke(words[0].ToLowerInvariant() == "press" ? hold.Value.press : hold.Value.release);
				break;
			case "tap":
				Engine.Tap(words.Length > 2 ? Number(words[1]) : Screen.width * 0.5f, words.Length > 2 ? Number(words[2]) : Screen.height * 0.5f);
				break;
			case "slide":
				var slider = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.enabled && Named(s.gameObject, string.Join(" ", words.Skip(1).Take(words.Length - 2))));
				if (slider && words.Length > 2) Engine.Invoke(() => slider.value = Number(words[words.Length - 1]));
				else Console.WriteLine("No visible slider: " + rest);
				break;
			case "wait":
				Engine.Run(words.Length > 1 ? Number(words[1]) : 1f);
				return;
			case "scene":
				if (Engine.SceneIndex(rest) < 0) Console.WriteLine("No scene: " + rest);
				else SceneManager.LoadScene(rest);
				break;
			case "debug":
				Debug(words);
				break;
			case "show":
				Show();
				return;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				return;
		}
		// A scene loaded at the end of the frame is shown after its first frame.
		if (Engine.Frame()) Engine.Frame();
	}

	/// <summary>
	/// The debug console's commands.
	/// </summary>
	private static void Debug(string[] words)
	{
		string command = words.Length > 1 ? words[1].ToLowerInvariant() : string.Empty;
		if (command == "addmoney" && words.Length > 2) Engine.Invoke(() => DebugCommands.OnAddMoney?.Invoke((int)Number(words[2])));
		else if (command == "win") Engine.Invoke(() => pP2583SFohN6232dqF1857OlUA.OnWinLevel?.Invoke());
		else if (command == "clearprefs") Engine.Invoke(() => DebugCommands.OnClearPrefs?.Invoke());
		else Console.WriteLine("Unknown debug command: " + command);
	}

	/// <summary>
	/// The menu's state and each visible Text as `name: text`.
	/// </summary>
	private static void Show()
	{
		if (MenuManager.Instance) Console.WriteLine("state: " + MenuManager.Instance.state);
		foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
		{
			Console.WriteLine(text.name + ": " + text.text.TrimEnd('\n'));
		}
	}

	/// <summary>
	/// A control is named by its object's name or by a label under it.
	/// </summary>
	private static bool Named(GameObject go, string name)
	{
		return string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase)
			|| go.GetComponentsInChildren<Text>().Any(t => string.Equals(t.text, name, StringComparison.OrdinalIgnoreCase));
	}

	private static float Number(string word)
	{
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0f;
	}
}
