// Stand-in for UnityEngine's physics (colliders, Rigidbody, CharacterController, Physics, LayerMask):
// written for this project. Plain box physics on the colliders' world bounds: raycasts and overlaps,
// gravity for non-kinematic bodies that come to rest on the colliders below them, kinematic bodies
// that carry what rests on them, and the trigger and collision messages when bounds start and stop
// touching.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class PhysicMaterial : Object
	{
		internal Collider m_owner;
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		PhysicMaterial m_material;
		// As in the engine, reading the material gives this collider a copy of its own.
		public PhysicMaterial material
		{
			get
			{
				if (m_material != null && m_material.m_owner != this)
					m_material = new PhysicMaterial { name = m_material.name + " (Instance)", bounciness = m_material.bounciness, dynamicFriction = m_material.dynamicFriction, m_owner = this };
				return m_material;
			}
			set { m_material = value; }
		}
		public Rigidbody attachedRigidbody { get { return gameObject.Existing<Rigidbody>(); } }
		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, new Vector3(1, 1, 1)); } }
		Bounds m_local, m_bounds;
		int m_boundsAt = -1;
		// The world box that holds the collider, as turned and scaled by its transform (kept while
		// neither changes).
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				if (m_boundsAt == EngineLoop.Changes && local.center == m_local.center && local.size == m_local.size) return m_bounds;
				Vector3 c = transform.TransformPoint(local.center);
				Vector3 e = local.extents, s = transform.lossyScale;
				e = new Vector3(Mathf.Abs(e.x * s.x), Mathf.Abs(e.y * s.y), Mathf.Abs(e.z * s.z));
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
				Vector3 w = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				m_boundsAt = EngineLoop.Changes; m_local = local;
				return m_bounds = new Bounds(c, w * 2f);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1, 1, 1);
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBounds { get { return new Bounds(center, new Vector3(1, 1, 1) * radius * 2); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		internal override Bounds LocalBounds { get { return new Bounds(center, new Vector3(radius * 2, height, radius * 2)); } }
	}

	public class BoxCollider2D : Behaviour { }
	public class CircleCollider2D : Behaviour { }
	public class Rigidbody2D : Component { }

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool freezeRotation { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		// A dynamic body stops at the solid colliders in its way; a kinematic one goes where it is sent
		// and carries the bodies that rest on it.
		public void MovePosition(Vector3 position)
		{
			Collider c = gameObject.Existing<Collider>();
			Vector3 motion = position - transform.position;
			if (!isKinematic && c != null && !c.isTrigger) { Physics.Move(c, motion); return; }
			List<Collider> riders = c == null || c.isTrigger ? new List<Collider>() : Physics.Riders(c);
			transform.position = position;
			foreach (Collider rider in riders) Physics.Move(rider, motion);
		}
		public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			// Every body weighs one unit of mass, so an impulse is a change of velocity.
			velocity += mode == ForceMode.Force ? force * Time.deltaTime : force;
		}
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
		}
		// The push falls off linearly with the distance and is zero beyond the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = position - from;
			float distance = d.magnitude;
			if (explosionRadius > 0 && distance > explosionRadius) return;
			float scale = explosionRadius > 0 ? 1f - distance / explosionRadius : 1f;
			AddForce((distance > 0 ? d / distance : Vector3.up) * explosionForce * scale, mode);
		}
	}

	public class CharacterController : Collider
	{
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public bool isGrounded { get; private set; }
		internal override Bounds LocalBounds { get { return new Bounds(Vector3.zero, new Vector3(radius * 2, height, radius * 2)); } }

		// Moves unless the move would sink it into a solid collider; resting on one below is grounded.
		public CollisionFlags Move(Vector3 motion)
		{
			bool[] moved = Physics.Move(this, motion);
			CollisionFlags flags = moved[0] ? CollisionFlags.None : CollisionFlags.Sides;
			isGrounded = !moved[1] && motion.y <= 0;
			if (!moved[1]) flags |= motion.y <= 0 ? CollisionFlags.Below : CollisionFlags.Above;
			return flags;
		}
		public bool SimpleMove(Vector3 speed)
		{
			Move(speed * Time.deltaTime + Physics.gravity * Time.deltaTime);
			return isGrounded;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public class Collision
	{
		internal Collider m_collider;
		public Component other { get { return m_collider; } }
		public GameObject gameObject { get { return m_collider.gameObject; } }
	}

	public static class LayerMask
	{
		static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		// Layers of the project that the engine does not name get the next free number from 8 on.
		public static int NameToLayer(string layerName)
		{
			int i = s_layers.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<(Collider, Collider)> s_ignored = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		static readonly List<Collider> s_all = new List<Collider>();
		static int s_allAt = -1;
		// All the scene's colliders, looked up again only after a change.
		static List<Collider> All()
		{
			if (s_allAt != EngineLoop.Changes)
			{
				s_all.Clear();
				foreach (GameObject go in EngineLoop.SceneObjects())
					foreach (Component c in go.m_components)
						if (c is Collider) s_all.Add((Collider)c);
				s_allAt = EngineLoop.Changes;
			}
			return s_all;
		}
		static bool Working(Collider c) { return !c.m_destroyed && c.enabled && c.gameObject.activeInHierarchy; }
		// A collider that the physics moves: of a non-kinematic body, or a character controller.
		static bool Dynamic(Collider c) { Rigidbody body = c.attachedRigidbody; return body != null && !body.isKinematic || c is CharacterController; }

		// The enabled colliders of active objects.
		internal static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in All())
				if (Working(c)) list.Add(c);
			return list;
		}

		public static void IgnoreCollision(Collider a, Collider b)
		{
			if (a == null || b == null) return;
			s_ignored.Add((a, b));
			s_ignored.Add((b, a));
		}
		static bool Ignored(Collider a, Collider b) { return s_ignored.Contains((a, b)); }
		internal static void Reset() { s_ignored.Clear(); s_touching.Clear(); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in All())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !Working(c)) continue;
				// As in the engine, a ray that starts inside a collider does not see it.
				Bounds b = c.bounds;
				float d;
				if (!b.Contains(ray.origin) && b.IntersectRay(ray, out d) && d <= best)
				{
					best = d;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
				}
			}
			return found;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders())
				if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) list.Add(c);
			return list.ToArray();
		}

		static bool Touch(Bounds a, Bounds b) { return a.Intersects(b); }
		static Bounds Shrunk(Bounds b) { b.Expand(-0.02f); return b; }

		// The solid colliders of other objects that a collider overlaps (by more than a skin).
		static List<Collider> Overlapping(Collider self)
		{
			Bounds b = self.bounds;
			b.Expand(-0.02f);
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders())
				if (c.gameObject != self.gameObject && !c.isTrigger && !Ignored(self, c) && Touch(b, c.bounds)) list.Add(c);
			return list;
		}

		// How deep two boxes overlap: the least of their overlaps along the axes.
		static float Depth(Bounds a, Bounds b)
		{
			return Math.Min(Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x), Math.Min(Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y), Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z)));
		}

		// Moves a collider's object along x, z, then y; each part stops where it would sink the
		// collider into a solid one that it did not already overlap, touching it (within the skin)
		// as a body at rest does, so it slides along what stops it, and does not take place where it
		// would sink the collider deeper into one that it overlaps, unless that one is a body that moves
		// too. Says whether it moved along the ground and up or down.
		internal static bool[] Move(Collider self, Vector3 motion)
		{
			Transform t = self.transform;
			bool[] moved = { true, true, true };
			Vector3[] parts = { new Vector3(motion.x, 0, 0), new Vector3(0, 0, motion.z), new Vector3(0, motion.y, 0) };
			for (int i = 0; i < 3; i++)
			{
				if (parts[i] == Vector3.zero) continue;
				List<Collider> before = Overlapping(self);
				Vector3 start = t.position, dir = parts[i].normalized;
				Bounds from = self.bounds;
				float reach = parts[i].magnitude;
				t.position = start + parts[i];
				foreach (Collider c in Overlapping(self))
					if (before.Contains(c))
					{
						// Two bodies that overlap are free to part, whichever moves first.
						if (!Dynamic(c) && Depth(self.bounds, c.bounds) > Depth(from, c.bounds) + 0.0001f) { moved[i] = false; reach = 0f; }
					}
					else
					{
						moved[i] = false;
						float gap = Vector3.Dot(dir, c.bounds.center - from.center) - Vector3.Dot(Vector3.Scale(dir, dir), c.bounds.extents + from.extents);
						reach = Mathf.Min(reach, gap > 0 ? gap + 0.005f : 0f);
					}
				if (!moved[i]) t.position = start + dir * reach;
			}
			return new bool[] { moved[0] && moved[1], moved[2] };
		}

		// The colliders of dynamic bodies that rest on a solid collider.
		internal static List<Collider> Riders(Collider under)
		{
			Bounds s = under.bounds, top = s;
			top.center += Vector3.up * 0.05f;
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				Bounds b = c.bounds;
				if (c.gameObject != under.gameObject && !c.isTrigger && Dynamic(c)
					&& b.min.y >= s.max.y - 0.02f && Touch(top, b)) list.Add(c);
			}
			return list;
		}

		// The solid colliders just under a collider that do not reach under its centre.
		static List<Collider> EdgesUnder(Collider self)
		{
			Bounds b = self.bounds, probe = b;
			probe.center += Vector3.down * 0.05f;
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				Bounds s = c.bounds;
				if (c.gameObject != self.gameObject && !c.isTrigger && !Ignored(self, c) && s.max.y <= b.min.y + 0.02f && Touch(probe, s)
					&& (b.center.x < s.min.x || b.center.x > s.max.x || b.center.z < s.min.z || b.center.z > s.max.z)) list.Add(c);
			}
			return list;
		}

		internal static void Step(float dt)
		{
			List<Collider> colliders = Colliders();
			foreach (Collider c in colliders)
			{
				Rigidbody body = c.attachedRigidbody;
				if (body == null || body.isKinematic || c.isTrigger) continue;
				Vector3 v = body.velocity;
				if (body.useGravity) v += gravity * dt;
				// A body free to turn tips off an edge that holds it up but is not under its centre.
				if (!body.freezeRotation) foreach (Collider edge in EdgesUnder(c)) IgnoreCollision(c, edge);
				bool[] moved = Move(c, v * dt);
				if (!moved[0]) { v.x = 0; v.z = 0; }
				if (!moved[1]) v.y = 0;
				body.velocity = v;
			}
			// Only pairs with a body (or a character controller) in them touch, as in the engine; each
			// bounds is taken once.
			int n = colliders.Count;
			Bounds[] bounds = new Bounds[n];
			bool[] moving = new bool[n], dynamic = new bool[n];
			for (int i = 0; i < n; i++)
			{
				Rigidbody body = colliders[i].attachedRigidbody;
				bounds[i] = colliders[i].bounds;
				moving[i] = body != null || colliders[i] is CharacterController;
				dynamic[i] = Dynamic(colliders[i]);
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < n; i++)
			{
				if (!moving[i]) continue;
				for (int j = 0; j < n; j++)
				{
					if (j == i || moving[j] && j < i || !Touch(bounds[i], bounds[j])) continue;
					Collider a = colliders[Math.Min(i, j)], b = colliders[Math.Max(i, j)];
					// Two solid colliders touch only with a dynamic body between them; a trigger only
					// where they overlap (by more than a skin), not face to face.
					if (!a.isTrigger && !b.isTrigger && !dynamic[i] && !dynamic[j]) continue;
					if ((a.isTrigger || b.isTrigger) && !Touch(Shrunk(bounds[i]), bounds[j])) continue;
					if (a.gameObject != b.gameObject && !Ignored(a, b)) now.Add((a, b));
				}
			}
			foreach ((Collider, Collider) pair in now)
				if (!s_touching.Contains(pair)) Notify(pair.Item1, pair.Item2, "Enter");
			foreach ((Collider, Collider) pair in s_touching)
				if (!now.Contains(pair) && pair.Item1 && pair.Item2) Notify(pair.Item1, pair.Item2, "Exit");
			s_touching.Clear();
			s_touching.UnionWith(now);
		}

		static void Notify(Collider a, Collider b, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				SendAll(a.gameObject, "OnTrigger" + phase, b);
				SendAll(b.gameObject, "OnTrigger" + phase, a);
			}
			else
			{
				SendAll(a.gameObject, "OnCollision" + phase, new Collision { m_collider = b });
				SendAll(b.gameObject, "OnCollision" + phase, new Collision { m_collider = a });
			}
		}

		static void SendAll(GameObject go, string message, object arg)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_destroyed && b.enabled && go.activeInHierarchy) b.Send(message, arg);
			}
		}
	}
}
