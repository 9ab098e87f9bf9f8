// Stand-in for the Unity engine (not the engine itself): a small physics of boxes and falling
// bodies, enough for a rally to be played out by the game's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only Impulse is defined here, unlike Unity, which also has Force, Acceleration and
	/// VelocityChange; AddForce ignores the mode and always changes velocity by force over mass, as
	/// an impulse does in Unity.
	/// </summary>
	public enum ForceMode { Impulse }

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += force / mass;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	/// <summary>
	/// A box around its transform's position; the transform's rotation is not applied.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
	}

	public class Collision
	{
		public readonly Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }

		internal Collision(Collider collider) { this.collider = collider; }
	}

	public struct LayerMask
	{
		private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Walls", "Floor", "Racket" };
		private int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask layerMask) { return layerMask.mask; }
		public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }

		/// <summary>
		/// Layer names come from the fixed table above rather than project settings; an unknown
		/// name gives -1, as in Unity.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
	}

	public static class Physics
	{
		private const float Gravity = -9.81f;
		private const float Bounciness = 0.8f;
		private const float RestSpeed = 0.5f;
		private const float ContactSkin = 0.01f;

		/// <summary>
		/// Trigger overlaps and solid contacts going on, so that each sends its message once.
		/// </summary>
		internal static readonly HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var colliders = Engine.Components<Collider>().Where(c => c.enabled).ToList();
			pairs.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2));
			foreach (var body in Engine.Components<Rigidbody>())
			{
				if (body.destroyed || body.isKinematic || !body.gameObject.activeInHierarchy) continue;
				if (body.useGravity) body.velocity.y += Gravity * dt;
				var previous = body.transform.position;
				body.transform.position = previous + body.velocity * dt;
				foreach (var mine in colliders.Where(c => c.gameObject == body.gameObject))
				{
					foreach (var other in colliders)
					{
						if (other.gameObject == body.gameObject || !mine.enabled || !other.enabled || body.destroyed) continue;
						if (mine.isTrigger || other.isTrigger) Trigger(mine, other);
						else Contact(body, mine, other, previous);
					}
				}
			}
		}

		private static void Trigger(Collider mine, Collider other)
		{
			bool overlap = Overlap(mine, other, 0f);
			if (overlap && pairs.Add((mine, other)))
			{
				Engine.SendMessage(mine.gameObject, "OnTriggerEnter", other);
				Engine.SendMessage(other.gameObject, "OnTriggerEnter", mine);
			}
			else if (!overlap && pairs.Remove((mine, other)))
			{
				Engine.SendMessage(mine.gameObject, "OnTriggerExit", other);
				Engine.SendMessage(other.gameObject, "OnTriggerExit", mine);
			}
		}

		/// <summary>
		/// A body that went into a solid box is put back out of it along the side it came through,
		/// and bounces off: its velocity on that axis reversed and scaled by the bounciness.
		/// </summary>
		private static void Contact(Rigidbody body, Collider mine, Collider other, Vector3 previous)
		{
			if (Overlap(mine, other, 0f))
			{
				Bounds(mine, out var c, out var h);
				Bounds(other, out var oc, out var oh);
				var before = c + previous - body.transform.position;
				int axis = Enumerable.Range(0, 3)
					.OrderBy(a => h[a] + oh[a] - Math.Abs(before[a] - oc[a]) > 0f ? 1 : 0)
					.ThenBy(a => h[a] + oh[a] - Math.Abs(c[a] - oc[a]))
					.First();
				float side = before[axis] >= oc[axis] ? 1f : -1f;
				var position = body.transform.position;
				position[axis] += side * (h[axis] + oh[axis] - Math.Abs(c[axis] - oc[axis]));
				body.transform.position = position;
				if (body.velocity[axis] * side < 0f)
				{
					float bounced = -body.velocity[axis] * Bounciness;
					body.velocity[axis] = Math.Abs(bounced) < RestSpeed ? 0f : bounced;
				}
			}
			bool touching = Overlap(mine, other, ContactSkin);
			if (touching && pairs.Add((mine, other)))
			{
				Engine.SendMessage(mine.gameObject, "OnCollisionEnter", new Collision(other));
				Engine.SendMessage(other.gameObject, "OnCollisionEnter", new Collision(mine));
			}
			else if (!touching) pairs.Remove((mine, other));
		}

		private static void Bounds(Collider collider, out Vector3 center, out Vector3 half)
		{
			var box = collider as BoxCollider;
			center = collider.transform.position + (box ? box.center : Vector3.zero);
			// A collider that is not a BoxCollider has zero size here, so it acts as a point,
			// unlike Unity's sphere, capsule and mesh colliders.
			half = (box ? box.size : Vector3.zero) * 0.5f;
		}

		private static bool Overlap(Collider a, Collider b, float skin)
		{
			Bounds(a, out var ac, out var ah);
			Bounds(b, out var bc, out var bh);
			for (int axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(ac[axis] - bc[axis]) >= ah[axis] + bh[axis] + skin) return false;
			}
			return true;
		}

		/// <summary>
		/// Sweeps a sphere along the ray against the boxes on the mask's layers.
		/// </summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (var collider in Engine.Components<Collider>())
			{
				if (!collider.enabled || ((1 << collider.gameObject.layer) & layerMask) == 0) continue;
				if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
				Bounds(collider, out var center, out var half);
				float near = 0f, far = maxDistance;
				for (int axis = 0; axis < 3 && near <= far; axis++)
				{
					float extent = half[axis] + radius, d = ray.direction[axis], o = ray.origin[axis] - center[axis];
					if (Math.Abs(d) < 1e-8f)
					{
						if (Math.Abs(o) > extent) near = float.MaxValue;
						continue;
					}
					float t1 = (-extent - o) / d, t2 = (extent - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < hitInfo.distance) hitInfo = new RaycastHit { distance = near, collider = collider };
			}
			return hitInfo.collider != null;
		}
	}
}
