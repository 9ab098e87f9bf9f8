// Stand-in for the Unity engine's Android Java bridge (not the engine itself): there is no Android
// runtime here, so each static call is written through Debug.Log and stand-in objects come back.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;

		public AndroidJavaObject(string className) { this.className = className; }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName)
		{
			Debug.Log("AndroidJavaClass " + className + ".GetStatic(" + fieldName + ")");
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaClass " + className + ".CallStatic(" + methodName + ", " + args.Length + " args)");
		}
	}
}
