// Stand-in for the Unity engine (not the engine itself): events, UI components and pointer data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> calls = new List<Delegate>();

		/// <summary>
		/// A copy made by Instantiate: a call on an object inside the copied hierarchy now goes to
		/// its copy.
		/// </summary>
		internal UnityEventBase CloneWith(Func<object, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (var call in calls)
			{
				var target = call.Target is Object ? map(call.Target) : call.Target;
				copy.calls.Add(target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method));
			}
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToList()) call(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToList()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class RawImage : Behaviour
	{
		public Texture texture;
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	/// <summary>
	/// The value stays within minValue..maxValue; a new value raises onValueChanged, the same
	/// value raises nothing.
	/// </summary>
	public class Slider : Behaviour
	{
		public float minValue;
		public float maxValue = 1f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		private float current;

		public float value
		{
			get { return current; }
			set
			{
				float clamped = Mathf.Clamp(value, minValue, maxValue);
				if (clamped == current) return;
				current = clamped;
				onValueChanged.Invoke(current);
			}
		}
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize;
		public Vector2 spacing;
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
	}
}
