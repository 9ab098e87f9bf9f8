// Stand-in for the Unity engine (not the engine itself): time, input, screen, logging, scenes,
// PlayerPrefs and JsonUtility (handed on to Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Time
	{
		private static float delta;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get { return (float)(Engine.inFixedStep ? Engine.fixedTime : Engine.time); } }

		/// <summary>
		/// Scaled by timeScale; inside FixedUpdate it is the fixed step, as in the engine.
		/// </summary>
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : delta; } internal set { delta = value; } }
	}

	/// <summary>
	/// A touch screen: the start program and the tests tap it through Engine.Tap. There is no
	/// keyboard or joystick.
	/// </summary>
	public static class Input
	{
		internal static bool tapped;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }

		public static float GetAxis(string axisName) { return 0f; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public static class Application
	{
		private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WallTennis");

		/// <summary>
		/// This program's own folder; the start program and the tests may point it elsewhere.
		/// </summary>
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; PlayerPrefs.Load(); }
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	/// <summary>
	/// Kept in a file in Application.persistentDataPath, read at start and written by Save.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Load();
				return values;
			}
		}

		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
				: new Dictionary<string, object>();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToSingle(v) : defaultValue; }
	}

	/// <summary>
	/// The engine's rule: public and [SerializeField] fields only, no properties.
	/// </summary>
	public static class JsonUtility
	{
		private class FieldsOnly : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return Engine.Fields(objectType).Where(Engine.IsSerialized).ToList<MemberInfo>();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}

		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsOnly(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

		public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; }
		public int buildIndex { get; }

		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
	}

	/// <summary>
	/// A load happens at the end of the frame.
	/// </summary>
	public static class SceneManager
	{
		public static Scene GetActiveScene() { return Engine.activeScene; }

		public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
		public static void LoadScene(string sceneName) { LoadScene(Engine.SceneIndex(sceneName)); }
		public static void LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); }
		public static void LoadSceneAsync(string sceneName) { LoadScene(sceneName); }
	}
}
