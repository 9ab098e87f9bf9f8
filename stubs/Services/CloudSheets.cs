// Stand-in for the cloud-sheets SDK: there is no server here, so every load reports that the cloud
// is unavailable, and the sheets are read from the copy shipped with the game (data/<book>/<sheet>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class RandomIDsChunk
{
	public static readonly string CloudBalanceId = "balance";

	private static readonly List<Action<bool>> listeners = new List<Action<bool>>();

	/// <summary>
	/// The SDK's load of its remote data ends in the next frame, failed; a listener added later is
	/// told in the frame after it is added.
	/// </summary>
	public static void AddOnLoadListener(Action<bool> listener)
	{
		listeners.Add(listener);
		Engine.NextFrame(() => { if (listeners.Contains(listener)) listener(false); });
	}

	public static void RemoveOnLoadListener(Action<bool> listener) { listeners.Remove(listener); }
}

public static class CloudSheetsManager
{
	private static readonly List<Action<string, bool>> listeners = new List<Action<string, bool>>();

	private static string DataPath { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

	/// <summary>
	/// The sheet's rows from the shipped copy, or null when there is none.
	/// </summary>
	public static T[] ReadSheet<T>(string bookId, string sheetName)
	{
		var file = Path.Combine(DataPath, bookId, sheetName + ".json");
		return File.Exists(file) ? JsonConvert.DeserializeObject<T[]>(File.ReadAllText(file)) : null;
	}

	/// <summary>
	/// Each shipped book is reported loaded in the next frame, with success false: its rows come
	/// from the file.
	/// </summary>
	public static void AddOnLoadListener(Action<string, bool> listener)
	{
		listeners.Add(listener);
		Engine.NextFrame(() =>
		{
			foreach (var book in Directory.GetDirectories(DataPath).Select(Path.GetFileName).OrderBy(b => b))
			{
				if (listeners.Contains(listener)) listener(book, false);
			}
		});
	}

	public static void RemoveOnLoadListener(Action<string, bool> listener) { listeners.Remove(listener); }
}

public class SheetsManager : MonoBehaviour
{
	public static SheetsManager Instance { get; private set; }

	public SheetsList sheetsList;

	private void Awake() { Instance = this; }
}

public class SheetsList : ScriptableObject
{
	public string SkinsSheet;
	public string RacketsSheet;
	public string BallsSheet;
}

public static class PrefsStorage
{
	public static void WriteAllToFile() { PlayerPrefs.Save(); }
}
