// Stand-in for UnityEngine 2D physics: Rigidbody2D keeps its state and is not simulated; colliders
// give their shape (bounds); Physics2D ray queries test against the colliders in the scene
// (circle, box without rotation, polygon/edge outlines). Collision messages are sent by whoever
// plays the physics engine (host or tests), with a Collision2D built from the two colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = 3,
		FreezeAll = 7
	}

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public RigidbodyConstraints2D constraints = RigidbodyConstraints2D.None;
		public bool simulated = true;
		public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

		public bool isKinematic
		{
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		/// <summary>
		/// No simulation runs, so the force changes the velocity at once: an impulse by force / mass,
		/// a force by what one fixed step would give (force / mass * fixedDeltaTime).
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyType != RigidbodyType2D.Dynamic || mass <= 0f)
				return;
			Vector2 dv = force / mass;
			if (mode == ForceMode2D.Force)
				dv *= Time.fixedDeltaTime;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) dv.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) dv.y = 0f;
			velocity += dv;
		}

	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}

		// World centre of the shape.
		protected Vector3 WorldCenter
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// The offset is scaled but not rotated with the transform, unlike Unity, where a
				// collider's offset turns with the object's rotation.
				return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f);
			}
		}

		/// <summary>World-space box around the shape.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(WorldCenter, Vector3.zero); }
		}

		/// <summary>Hit of the segment from..from+dir*distance (dir normalised) with this shape.</summary>
		internal virtual bool Cast(Vector2 from, Vector2 dir, float distance, out float t, out Vector2 normal)
		{
			return Physics2D.RayBox(from, dir, distance, bounds, out t, out normal);
		}

	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		private float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}

		public override Bounds bounds
		{
			get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r * 2f, r * 2f, 0f)); }
		}

		internal override bool Cast(Vector2 from, Vector2 dir, float distance, out float t, out Vector2 normal)
		{
			Vector2 c = WorldCenter;
			float r = WorldRadius;
			Vector2 m = from - c;
			t = 0f;
			normal = Vector2.zero;
			float cc = Vector2.Dot(m, m) - r * r;
			if (cc <= 0f)
			{
				normal = -dir;
				return true;       // starts inside
			}
			float b = Vector2.Dot(m, dir);
			float disc = b * b - cc;
			if (b > 0f || disc < 0f)
				return false;
			t = -b - Mathf.Sqrt(disc);
			if (t > distance)
				return false;
			normal = ((from + dir * t) - c).normalized;
			return true;
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// Rotation is left out, so the box stays axis-aligned; BoxCollider2D keeps the
				// base Cast, so rays test this same box, whereas Unity's bounds and raycasts
				// follow the rotated box.
				return new Bounds(WorldCenter, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}

	/// <summary>Shared part of the outline colliders: world points and segment tests.</summary>
	public abstract class OutlineCollider2D : Collider2D
	{
		protected abstract Vector2[] LocalPoints { get; }
		protected abstract bool Closed { get; }

		protected Vector2[] WorldPoints()
		{
			Vector2[] local = LocalPoints;
			Vector2[] w = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++)
				w[i] = transform.TransformPoint(local[i] + offset);
			return w;
		}

		public override Bounds bounds
		{
			get
			{
				Vector2[] w = WorldPoints();
				if (w.Length == 0)
					return new Bounds(WorldCenter, Vector3.zero);
				Bounds b = new Bounds(new Vector3(w[0].x, w[0].y, transform.position.z), Vector3.zero);
				foreach (Vector2 p in w)
					b.Encapsulate(new Vector3(p.x, p.y, transform.position.z));
				return b;
			}
		}

		internal override bool Cast(Vector2 from, Vector2 dir, float distance, out float t, out Vector2 normal)
		{
			Vector2[] w = WorldPoints();
			t = 0f;
			normal = Vector2.zero;
			if (Closed && Physics2D.InsidePolygon(w, from))
			{
				normal = -dir;
				return true;
			}
			bool hit = false;
			float best = distance;
			int n = Closed ? w.Length : w.Length - 1;
			for (int i = 0; i < n; i++)
			{
				Vector2 a = w[i], b = w[(i + 1) % w.Length];
				float s;
				if (Physics2D.RaySegment(from, dir, a, b, out s) && s <= best)
				{
					best = s;
					hit = true;
					Vector2 e = b - a;
					normal = new Vector2(-e.y, e.x).normalized;
					if (Vector2.Dot(normal, dir) > 0f)
						normal = -normal;
				}
			}
			t = best;
			return hit;
		}
	}

	public sealed class PolygonCollider2D : OutlineCollider2D
	{
		public Vector2[] points = new Vector2[0];

		protected override Vector2[] LocalPoints { get { return points ?? new Vector2[0]; } }
		protected override bool Closed { get { return true; } }
	}

	public sealed class EdgeCollider2D : OutlineCollider2D
	{
		public Vector2[] points = new Vector2[0];

		protected override Vector2[] LocalPoints { get { return points ?? new Vector2[0]; } }
		protected override bool Closed { get { return false; } }
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
		public Collider2D collider;
		public Collider2D otherCollider;
	}

	/// <summary>A collision as OnCollisionEnter2D etc. receive it: collider is the other object's.</summary>
	public class Collision2D
	{
		public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, ContactPoint2D[] contacts = null)
		{
			this.collider = collider;
			this.otherCollider = otherCollider;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts ?? new ContactPoint2D[0];
		}

		public Collider2D collider { get; private set; }
		public Collider2D otherCollider { get; private set; }
		public Vector2 relativeVelocity { get; private set; }
		public ContactPoint2D[] contacts { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	public static class Physics2D
	{
		public static bool queriesHitTriggers = true;

		/// <summary>Every enabled collider the ray meets within distance, nearest first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero)
				return hits.ToArray();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				// No layer filter is applied, so colliders on the Ignore Raycast layer are hit
				// too; Unity's RaycastAll leaves that layer out by default through its layer mask.
				if (!c.isActiveAndEnabled || (c.isTrigger && !queriesHitTriggers))
					continue;
				float t;
				Vector2 n;
				if (!c.Cast(origin, dir, distance, out t, out n))
					continue;
				RaycastHit2D h = new RaycastHit2D();
				h.collider = c;
				h.distance = t;
				h.point = origin + dir * t;
				h.normal = n;
				h.fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f);
				hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Slab test of a ray against an axis-aligned box (x/y only); starting inside hits at 0.
		internal static bool RayBox(Vector2 from, Vector2 dir, float distance, Bounds box, out float t, out Vector2 normal)
		{
			Vector3 min = box.min, max = box.max;
			t = 0f;
			normal = Vector2.zero;
			if (from.x >= min.x && from.x <= max.x && from.y >= min.y && from.y <= max.y)
			{
				normal = -dir;
				return true;
			}
			float tMin = 0f, tMax = distance;
			Vector2 nMin = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				float o = axis == 0 ? from.x : from.y;
				float d = axis == 0 ? dir.x : dir.y;
				float lo = axis == 0 ? min.x : min.y;
				float hi = axis == 0 ? max.x : max.y;
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
						return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				Vector2 n1 = axis == 0 ? new Vector2(-1, 0) : new Vector2(0, -1);
				if (t1 > t2)
				{
					float tmp = t1; t1 = t2; t2 = tmp;
					n1 = -n1;
				}
				if (t1 > tMin) { tMin = t1; nMin = n1; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax)
					return false;
			}
			t = tMin;
			normal = nMin;
			return true;
		}

		// Ray (from, unit dir) against segment a-b; s = distance along the ray.
		internal static bool RaySegment(Vector2 from, Vector2 dir, Vector2 a, Vector2 b, out float s)
		{
			s = 0f;
			Vector2 e = b - a;
			float den = dir.x * e.y - dir.y * e.x;
			if (Mathf.Abs(den) < 1e-8f)
				return false;
			Vector2 w = a - from;
			s = (w.x * e.y - w.y * e.x) / den;
			float u = (w.x * dir.y - w.y * dir.x) / den;
			return s >= 0f && u >= 0f && u <= 1f;
		}

		internal static bool InsidePolygon(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
					p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
					inside = !inside;
			}
			return inside;
		}
	}
}
