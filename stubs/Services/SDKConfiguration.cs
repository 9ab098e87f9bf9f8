// Stand-in for the SDK configuration and its event hub: no key is stored unless the host stores
// one; the host raises the events that the SDK raises after its age gate.
using System;
using System.Collections.Generic;

namespace SDKConfiguration
{
	public static class SDKInfo
	{
		internal static readonly Dictionary<string, string> keys = new Dictionary<string, string>();

		public static string GetKey(string name) { return keys.TryGetValue(name, out var key) ? key : string.Empty; }

		public static void SetKey(string name, string key) { keys[name] = key; }
	}

	public static class ARMounted
	{
		internal static readonly Dictionary<string, Action> listeners = new Dictionary<string, Action>();

		public static void AddEventListener(string eventName, Action listener)
		{
			listeners.TryGetValue(eventName, out var current);
			listeners[eventName] = current + listener;
		}

		public static void RemoveEventListener(string eventName, Action listener)
		{
			if (listeners.TryGetValue(eventName, out var current)) listeners[eventName] = current - listener;
		}

		public static void DispatchEvent(string eventName)
		{
			if (listeners.TryGetValue(eventName, out var current)) current?.Invoke();
		}
	}
}
