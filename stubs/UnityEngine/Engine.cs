// Stand-in for the Unity engine (not the engine itself): the frame loop, script messages,
// coroutines, scene loads and Instantiate's copying, driven by the start program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the stand-in: register scenes, run frames, touch the screen, make assets
	/// and reset the world between tests.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		private static readonly List<Action> nextFrame = new List<Action>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int assetDepth;
		private static bool building;
		internal static int pendingScene = -1;
		internal static Scene activeScene;
		internal static double time, fixedTime, realtime;
		internal static bool inFixedStep;
		private static double fixedAccumulator;
		internal static int frameCount, fixedCount;

		/// <summary>
		/// Exceptions thrown by scripts; each is also logged, and the frame goes on, as in the engine.
		/// </summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>
		/// Adds a scene to the build list; its index is its place in the list.
		/// </summary>
		public static void AddScene(string name, Action build)
		{
			scenes.Add((name, build));
		}

		public static int SceneIndex(string name)
		{
			// An unknown name gives -1, so SceneManager.LoadScene with that name leaves nothing
			// pending and loads nothing, without any message, unlike Unity, which logs an error
			// for a scene that is not in the build list.
			return scenes.FindIndex(s => s.name == name);
		}

		/// <summary>
		/// Objects made inside this call are assets (prefabs): not in the scene, never woken.
		/// </summary>
		public static T MakeAsset<T>(Func<T> make)
		{
			assetDepth++;
			try { return make(); }
			finally { assetDepth--; }
		}

		/// <summary>
		/// A touch at this point, seen by Input in the next frame.
		/// </summary>
		public static void Tap(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
			Input.tapped = true;
		}

		/// <summary>
		/// Frames for this many seconds.
		/// </summary>
		public static void Run(float seconds)
		{
			// Time here is counted in frames, not waited for: Run(1f) rounds 1 / 0.02 to 50 frames
			// and returns as soon as they have run, whereas Unity's frames follow the wall clock.
			for (int frames = (int)Math.Round(seconds / Time.fixedDeltaTime); frames > 0; frames--) Frame();
		}

		/// <summary>
		/// One frame: Start, fixed steps with physics, Update, animation events, coroutines, then
		/// destroys and a pending scene load. True when a scene was loaded at its end.
		/// </summary>
		public static bool Frame()
		{
			frameCount++;
			// Every frame is exactly fixedDeltaTime (0.02 s) of unscaled time, so realtime and
			// WaitForSecondsRealtime count frames, 50 per second, rather than the wall clock as in
			// Unity.
			realtime += Time.fixedDeltaTime;
			float scaled = Time.fixedDeltaTime * Time.timeScale;
			Behaviours(b => !b.started, b => { b.started = true; Call(b, "Start"); });
			// At timeScale 1 the accumulator gains 0.02 each frame, so each frame runs exactly one
			// fixed step; at 0.5 a step runs every second frame, and at 2 two steps run per frame.
			// In Unity the number of steps varies with the measured frame length.
			fixedAccumulator += scaled;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				fixedTime += Time.fixedDeltaTime;
				inFixedStep = true;
				Behaviours(b => b.started, b => Call(b, "FixedUpdate"));
				Physics.Step();
				fixedCount++;
				Resume(c => c.wait is WaitForFixedUpdate && c.stamp < fixedCount);
				inFixedStep = false;
			}
			time += scaled;
			// deltaTime here is always fixedDeltaTime times timeScale, 0.02 at scale 1, whereas
			// Unity's is the measured length of the frame.
			Time.deltaTime = scaled;
			Behaviours(b => b.started, b => Call(b, "Update"));
			foreach (var animator in Components<Animator>()) animator.Advance(scaled);
			var actions = nextFrame.ToList();
			nextFrame.Clear();
			foreach (var action in actions) Invoke(action);
			Resume(c => c.wait is WaitForSeconds ? time >= c.until - 1e-5
				: c.wait is WaitForSecondsRealtime ? realtime >= c.until - 1e-5
				: !(c.wait is WaitForFixedUpdate) && c.stamp < frameCount);
			Input.tapped = false;
			return EndOfFrame();
		}

		/// <summary>
		/// Destroys everything and starts time again, for a new test.
		/// </summary>
		public static void Reset()
		{
			foreach (var go in all.ToList()) DestroyNow(go);
			all.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			scenes.Clear();
			nextFrame.Clear();
			Exceptions.Clear();
			Physics.pairs.Clear();
			pendingScene = -1;
			activeScene = default(Scene);
			time = fixedTime = realtime = fixedAccumulator = 0;
			frameCount = fixedCount = 0;
			Time.timeScale = 1f;
			Time.deltaTime = 0f;
			Input.tapped = false;
			PlayerPrefs.Load();
			SDKConfiguration.SDKInfo.keys.Clear();
			SDKConfiguration.ARMounted.listeners.Clear();
		}

		internal static void NextFrame(Action action)
		{
			nextFrame.Add(action);
		}

		internal static IEnumerable<T> Components<T>()
		{
			return all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
		}

		private static void Behaviours(Func<MonoBehaviour, bool> which, Action<MonoBehaviour> act)
		{
			foreach (var b in Components<MonoBehaviour>())
			{
				if (b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && which(b)) act(b);
			}
		}

		/// <summary>
		/// Runs a handler as the engine runs one: an exception is logged and the frame goes on.
		/// </summary>
		public static void Invoke(Action action)
		{
			try { action(); }
			catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>
		/// Calls a script's message by name, private ones too, as the engine does.
		/// </summary>
		internal static void Call(MonoBehaviour target, string message, params object[] args)
		{
			var method = FindMethod(target.GetType(), message);
			if (method == null) return;
			var parameters = method.GetParameters().Length == args.Length ? args : new object[0];
			Invoke(() => method.Invoke(target, parameters));
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			}
			return methods[(type, name)] = found;
		}

		/// <summary>
		/// Sends a message to every script on the object, as animation events and physics do.
		/// </summary>
		internal static void SendMessage(GameObject target, string message, params object[] args)
		{
			foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
			{
				if (b.awoken && !b.destroyed) Call(b, message, args);
			}
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed || building || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
			b.awoken = true;
			Normalize(b, 0);
			Call(b, "Awake");
			EnabledChanged(b);
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.awoken || b.destroyed) return;
			bool on = b.enabled && b.gameObject.activeInHierarchy;
			if (on == b.onEnableCalled) return;
			b.onEnableCalled = on;
			Call(b, on ? "OnEnable" : "OnDisable");
		}

		internal static void WakeTree(GameObject go)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Wake(b);
			foreach (var child in go.transform.children.ToList()) WakeTree(child.gameObject);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (nowActive) Wake(b);
				EnabledChanged(b);
				if (!nowActive) coroutines.RemoveAll(c => ReferenceEquals(c.owner, b));
			}
			foreach (var child in go.transform.children.ToList())
			{
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				// This is written as a plain log line, whereas Unity reports the same case as an
				// error.
				Debug.Log("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		private static void Step(Coroutine c)
		{
			bool more = false;
			Invoke(() => more = c.routine.MoveNext());
			if (!more)
			{
				coroutines.Remove(c);
				return;
			}
			c.wait = c.routine.Current;
			c.stamp = c.wait is WaitForFixedUpdate ? fixedCount : frameCount;
			if (c.wait is WaitForSeconds seconds) c.until = Time.time + seconds.seconds;
			if (c.wait is WaitForSecondsRealtime real) c.until = realtime + real.seconds;
		}

		private static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (var c in coroutines.ToList())
			{
				if (!coroutines.Contains(c)) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
				else if (ready(c)) Step(c);
			}
		}

		private static bool EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				var queued = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (var obj in queued) DestroyNow(obj);
			}
			if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				LoadScene(index);
				return true;
			}
			return false;
		}

		private static void LoadScene(int index)
		{
			foreach (var go in all.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(go);
			activeScene = new Scene(scenes[index].name, index);
			building = true;
			try { scenes[index].build(); }
			finally { building = false; }
			foreach (var go in all.Where(g => g.transform.parent == null).ToList()) WakeTree(go);
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (var component in go.components.ToList()) DestroyComponent(component);
				go.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				all.Remove(go);
			}
			else if (obj is Component component)
			{
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
			}
			else obj.destroyed = true;
		}

		private static void DestroyComponent(Component component)
		{
			if (component is MonoBehaviour b)
			{
				if (b.onEnableCalled)
				{
					b.onEnableCalled = false;
					Call(b, "OnDisable");
				}
				if (b.awoken) Call(b, "OnDestroy");
				coroutines.RemoveAll(c => ReferenceEquals(c.owner, b));
			}
			component.destroyed = true;
		}

		/// <summary>
		/// Instantiate: copies the object's hierarchy with each script's serialized fields,
		/// references inside the copy pointing at the copies, then wakes the copy.
		/// </summary>
		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
		{
			var source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
			}
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			WakeTree(copy);
			return (T)map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer };
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (var component in source.components.Skip(1))
			{
				var instance = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(instance);
				map[component] = instance;
			}
			foreach (var child in source.transform.children)
			{
				CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		private static bool IsEngineType(Type type)
		{
			return type.Assembly == typeof(Engine).Assembly;
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
			}
		}

		/// <summary>
		/// A field that the engine's serializer keeps: public or [SerializeField], not [NonSerialized].
		/// </summary>
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
		}

		/// <summary>
		/// What Instantiate copies: a script's serialized fields, and the engine's own state.
		/// </summary>
		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			return Fields(type).Where(f => !f.IsInitOnly && (IsEngineType(f.DeclaringType)
				? !f.IsDefined(typeof(NonSerializedAttribute))
				: IsSerialized(f) && Serializable(f.FieldType)));
		}

		/// <summary>
		/// The types the engine's serializer keeps: no delegates, dictionaries or interfaces.
		/// </summary>
		private static bool Serializable(Type type)
		{
			if (type.IsArray) return Serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| typeof(UnityEventBase).IsAssignableFrom(type)
				|| (!type.IsGenericType && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false));
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (var f in SerializedFields(source.GetType())) f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		private static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is Object) return map.TryGetValue(value, out var mapped) ? mapped : value;
			if (value is UnityEventBase unityEvent) return unityEvent.CloneWith(o => map.TryGetValue(o, out var m) ? m : o);
			if (value is Array array)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (IsEngineType(value.GetType()) || depth > 10) return value;
			var data = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, data, map, depth + 1);
			return data;
		}

		/// <summary>
		/// Serialized fields come as the engine's serializer leaves them: no null arrays, lists,
		/// strings or [Serializable] data.
		/// </summary>
		internal static void Normalize(object target, int depth)
		{
			if (depth > 10 || IsEngineType(target.GetType())) return;
			foreach (var f in SerializedFields(target.GetType()))
			{
				var value = f.GetValue(target);
				var type = f.FieldType;
				if (value == null && !typeof(Object).IsAssignableFrom(type) && !typeof(UnityEventBase).IsAssignableFrom(type))
				{
					value = type == typeof(string) ? string.Empty
						: type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
						: Activator.CreateInstance(type, true);
				}
				if (value is IList items)
				{
					for (int i = 0; i < items.Count; i++)
					{
						var elementType = items.GetType().IsArray ? items.GetType().GetElementType() : items.GetType().GetGenericArguments()[0];
						if (items[i] == null && Serializable(elementType) && !typeof(Object).IsAssignableFrom(elementType) && elementType != typeof(string))
							items[i] = Activator.CreateInstance(elementType, true);
						if (items[i] != null && !items[i].GetType().IsPrimitive && !(items[i] is string) && !(items[i] is Object)) items[i] = NormalizeValue(items[i], depth);
					}
				}
				else if (value != null && !type.IsPrimitive && !type.IsEnum && !(value is string) && !(value is Object)) value = NormalizeValue(value, depth);
				if (!f.FieldType.IsValueType || value != null) f.SetValue(target, value);
			}
		}

		private static object NormalizeValue(object value, int depth)
		{
			Normalize(value, depth + 1);
			return value;
		}
	}
}
