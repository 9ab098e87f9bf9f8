// Stand-in for the Unity engine (not the engine itself): there is no renderer and no audio here,
// so these are plain holders; the Animator plays its clips' events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;

		/// <summary>
		/// The enabled camera tagged "MainCamera".
		/// </summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}
	}

	public class Texture : Object
	{
	}

	public enum RenderTextureFormat { ARGB32 }

	public class RenderTexture : Texture
	{
		public int width, height, depth;
		public RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			private readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public Color startColor { get { return system.color; } set { system.color = value; } }
		}

		private Color color = Color.white;
		public bool isPlaying { get; private set; }
		public MainModule main { get { return new MainModule(this); } }

		public void Play(bool withChildren) { SetPlaying(true, withChildren); }
		public void Stop(bool withChildren) { SetPlaying(false, withChildren); }

		private void SetPlaying(bool playing, bool withChildren)
		{
			foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) system.isPlaying = playing;
		}
	}

	public class AudioClip : Object { }
	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Does nothing here; Unity plays the clip once on this source.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	/// <summary>
	/// Holds nothing here; Unity's curve has keys and Evaluate.
	/// </summary>
	[Serializable]
	public class AnimationCurve { }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		private readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

		public float length { get; set; } = 1f;
		public AnimationEvent[] events { get { return clipEvents.ToArray(); } }

		public void AddEvent(AnimationEvent evt) { clipEvents.Add(evt); }
	}

	/// <summary>
	/// Keeps its parameters. A trigger plays the clip the host gave for it, and the default clip
	/// plays from the start and repeats: each clip calls its events' methods on this object's
	/// scripts at their times.
	/// </summary>
	public class Animator : Behaviour
	{
		[Serializable]
		private struct TriggerClip
		{
			public string trigger;
			public AnimationClip clip;
		}

		private List<TriggerClip> triggerClips = new List<TriggerClip>();
		public AnimationClip defaultClip;
		[NonSerialized] private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] private readonly List<KeyValuePair<AnimationClip, float>> playing = new List<KeyValuePair<AnimationClip, float>>();
		[NonSerialized] private float defaultClock = -1e-4f;

		public void AddClip(string trigger, AnimationClip clip) { triggerClips.Add(new TriggerClip { trigger = trigger, clip = clip }); }

		public void SetTrigger(string name)
		{
			// A trigger stays true here until ResetTrigger, unlike Unity, where a transition
			// consumes it; each call also starts another play of the bound clip, even while one is
			// still playing.
			parameters[name] = true;
			foreach (var bound in triggerClips.Where(b => b.trigger == name)) playing.Add(new KeyValuePair<AnimationClip, float>(bound.clip, -1e-4f));
		}

		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		internal void Advance(float deltaTime)
		{
			if (!enabled) return;
			if (defaultClip && defaultClip.length > 0f)
			{
				float before = defaultClock;
				defaultClock += deltaTime;
				for (int loop = (int)Math.Floor(before / defaultClip.length); loop <= (int)Math.Floor(defaultClock / defaultClip.length); loop++)
				{
					Fire(defaultClip, before - loop * defaultClip.length, defaultClock - loop * defaultClip.length);
				}
			}
			foreach (var play in playing.ToList())
			{
				playing.Remove(play);
				float after = play.Value + deltaTime;
				Fire(play.Key, play.Value, after);
				if (after < play.Key.length) playing.Add(new KeyValuePair<AnimationClip, float>(play.Key, after));
			}
		}

		private void Fire(AnimationClip clip, float from, float to)
		{
			foreach (var evt in clip.events)
			{
				if (evt.time > from && evt.time <= to && !destroyed) Engine.SendMessage(gameObject, evt.functionName);
			}
		}
	}
}
