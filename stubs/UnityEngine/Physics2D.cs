// Stands in for UnityEngine's 2D physics (Physics2D, Rigidbody2D, Collider2D family, RaycastHit2D, Collision2D) and the 3D Collider holder.
// Simple by design: bodies fall with gravity and move by their velocity; rays and overlaps test the registered collider shapes;
// triggers get OnTriggerEnter2D/Stay2D/Exit2D and moving bodies touching solid colliders get OnCollisionEnter2D/Stay2D/Exit2D
// (a circle resting on edges or polygons is pushed out and loses its velocity into the surface).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
	public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }
	public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
	[Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public sealed class PhysicsMaterial2D : Object
	{
		public float friction = 0.4f;
		public float bounciness;
		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
	}

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool simulated = true;
		public bool freezeRotation;
		public bool useAutoMass;
		public RigidbodyConstraints2D constraints;
		public RigidbodyInterpolation2D interpolation;
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
		public CollisionDetectionMode2D collisionDetectionMode;
		public PhysicsMaterial2D sharedMaterial;
		public float inertia = 1f;
		public Vector2 centerOfMass;
		[NonSerialized] bool m_sleeping;

		public RigidbodyType2D bodyType
		{
			get { return isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
			// Static is stored as kinematic and reads back as Kinematic; Unity keeps Static as a
			// body type of its own.
			set { isKinematic = value != RigidbodyType2D.Dynamic; }
		}

		public Vector2 position { get { return transform.position; } set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }
		public Vector2 worldCenterOfMass { get { return position + centerOfMass; } }

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (isKinematic || mass <= 0f) return;
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else velocity += force / mass * Time.fixedDeltaTime;
			m_sleeping = false;
		}
		public void AddRelativeForce(Vector2 relativeForce) { AddForce(transform.TransformDirection(relativeForce)); }
		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) { AddForce(transform.TransformDirection(relativeForce), mode); }
		/// <summary>
		/// The position is ignored, so no torque results; Unity also adds the torque the force
		/// produces about the centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForce(force); }
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) { AddForce(force, mode); }
		public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
		public void AddTorque(float torque, ForceMode2D mode)
		{
			if (isKinematic || inertia <= 0f) return;
			angularVelocity += (mode == ForceMode2D.Impulse ? torque : torque * Time.fixedDeltaTime) / inertia * Mathf.Rad2Deg;
		}
		/// <summary>
		/// These move the body at once; Unity applies MovePosition and MoveRotation during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector2 position) { this.position = position; }
		public void MoveRotation(float angle) { rotation = angle; }
		/// <summary>
		/// A body sleeps only after Sleep() and sleepMode is never read; Unity puts resting bodies
		/// to sleep itself and starts a StartAsleep body asleep.
		/// </summary>
		public bool IsSleeping() { return m_sleeping; }
		public bool IsAwake() { return !m_sleeping; }
		public void Sleep() { m_sleeping = true; }
		public void WakeUp() { m_sleeping = false; }
		/// <summary>
		/// Both ignore the point and the angular velocity; Unity adds the velocity that the
		/// rotation gives the point.
		/// </summary>
		public Vector2 GetPointVelocity(Vector2 point) { return velocity; }
		public Vector2 GetRelativePointVelocity(Vector2 relativePoint) { return velocity; }
		public Vector2 GetPoint(Vector2 point) { return transform.InverseTransformPoint(point); }
		public Vector2 GetRelativePoint(Vector2 relativePoint) { return transform.TransformPoint(relativePoint); }
		public bool IsTouching(Collider2D collider) { foreach (Collider2D c in GetComponents<Collider2D>()) if (c.IsTouching(collider)) return true; return false; }
		public bool IsTouchingLayers() { return IsTouchingLayers(Physics2D.AllLayers); }
		public bool IsTouchingLayers(int layerMask) { foreach (Collider2D c in GetComponents<Collider2D>()) if (c.IsTouchingLayers(layerMask)) return true; return false; }

		internal void Integrate(float dt)
		{
			// Kinematic bodies never move here; in Unity a kinematic body still moves by its
			// velocity and is only left alone by gravity and forces.
			if (!simulated || isKinematic || m_sleeping) return;
			velocity += Physics2D.gravity * gravityScale * dt;
			if (drag > 0f) velocity *= Mathf.Clamp01(1f - drag * dt);
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0f;
			position += velocity * dt;
			if (!freezeRotation && (constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && angularVelocity != 0f)
			{
				if (angularDrag > 0f) angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
				rotation += angularVelocity * dt;
			}
		}
	}

	//---------------------------------------------------------------------
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public bool usedByEffector;
		public bool usedByComposite;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;
		public float density = 1f;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public int shapeCount { get { return 1; } }
		public float friction { get { return sharedMaterial != null ? sharedMaterial.friction : 0.4f; } }
		public float bounciness { get { return sharedMaterial != null ? sharedMaterial.bounciness : 0f; } }

		internal bool Live { get { return m_enabled && !m_destroyed && gameObject != null && gameObject.activeInHierarchy && !gameObject.IsAsset; } }

		internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }
		internal float Scale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }

		/// The shape's outline as world-space segments (closed for polygons and boxes).
		internal virtual List<Vector2> WorldPoints(out bool closed) { closed = false; return null; }

		public Bounds bounds
		{
			get
			{
				bool closed;
				List<Vector2> pts = WorldPoints(out closed);
				if (pts == null || pts.Count == 0) return new Bounds(WorldCenter, Vector3.zero);
				Bounds b = new Bounds(pts[0], Vector3.zero);
				foreach (Vector2 p in pts) b.Encapsulate(p);
				return b;
			}
		}

		public bool OverlapPoint(Vector2 point) { return Physics2D.Contains(this, point); }
		/// <summary>
		/// This is tested on the current shapes at call time; Unity answers from the contacts of
		/// the last simulation step.
		/// </summary>
		public bool IsTouching(Collider2D collider) { return Physics2D.Touching(this, collider); }
		public bool IsTouchingLayers() { return IsTouchingLayers(Physics2D.AllLayers); }
		public bool IsTouchingLayers(int layerMask)
		{
			foreach (Collider2D other in Physics2D.Colliders())
			{
				if (other != this && ((1 << other.gameObject.layer) & layerMask) != 0 && Physics2D.Touching(this, other)) return true;
			}
			return false;
		}
		/// <summary>
		/// This can hit the casting collider itself; Unity's Collider2D.Raycast ignores the
		/// collider that casts.
		/// </summary>
		public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance)
		{
			return Physics2D.RaycastNonAlloc(WorldCenter, direction, results, distance);
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float WorldRadius { get { return radius * Scale; } }
		internal override List<Vector2> WorldPoints(out bool closed)
		{
			closed = true;
			Vector2 c = WorldCenter;
			float r = WorldRadius;
			return new List<Vector2> { c + new Vector2(-r, -r), c + new Vector2(r, r) };
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		/// <summary>
		/// edgeRadius here and on EdgeCollider2D is never used by any shape test, unlike Unity,
		/// where it rounds and grows the shape.
		/// </summary>
		public float edgeRadius;
		internal override List<Vector2> WorldPoints(out bool closed)
		{
			closed = true;
			Vector2 h = size * 0.5f;
			return new List<Vector2>
			{
				transform.TransformPoint(offset + new Vector2(-h.x, -h.y)), transform.TransformPoint(offset + new Vector2(h.x, -h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, h.y)), transform.TransformPoint(offset + new Vector2(-h.x, h.y))
			};
		}
	}

	public sealed class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
		public float edgeRadius;
		public int pointCount { get { return points.Length; } }
		public int edgeCount { get { return Mathf.Max(0, points.Length - 1); } }
		internal override List<Vector2> WorldPoints(out bool closed)
		{
			closed = false;
			List<Vector2> list = new List<Vector2>(points.Length);
			foreach (Vector2 p in points) list.Add(transform.TransformPoint(p + offset));
			return list;
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		/// <summary>
		/// There is only one path: the setter and the index are ignored, while Unity supports
		/// several paths.
		/// </summary>
		public int pathCount { get { return 1; } set { } }
		public Vector2[] GetPath(int index) { return points; }
		public void SetPath(int index, Vector2[] points) { this.points = points; }
		public int GetTotalPointCount() { return points.Length; }
		internal override List<Vector2> WorldPoints(out bool closed)
		{
			closed = true;
			List<Vector2> list = new List<Vector2>(points.Length);
			foreach (Vector2 p in points) list.Add(transform.TransformPoint(p + offset));
			return list;
		}
	}

	public class Effector2D : Behaviour
	{
		public bool useColliderMask = true;
		public int colliderMask = -1;
	}

	/// One-way platforms: a circle is held only from the side the surface arc faces (the effector's up).
	public sealed class PlatformEffector2D : Effector2D
	{
		public bool useOneWay = true;
		public bool useOneWayGrouping;
		public bool useSideFriction;
		public bool useSideBounce;
		public float surfaceArc = 180f;
		public float sideArc;
		public float rotationalOffset;

		internal bool Blocks(Vector2 normal)
		{
			if (!useOneWay || !isActiveAndEnabled) return true;
			Vector2 up = Quaternion.Euler(0f, 0f, rotationalOffset) * transform.up;
			return Vector2.Angle(up, normal) <= surfaceArc * 0.5f;
		}
	}

	/// <summary>
	/// No outline is given, so this shape is never hit by rays, overlaps or contacts; Unity's
	/// capsule takes part in all of them.
	/// </summary>
	public sealed class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(0.5f, 1f);
	}

	//---------------------------------------------------------------------
	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float separation { get; set; }
		public Collider2D collider { get; set; }
		public Collider2D otherCollider { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
		public Vector2 relativeVelocity { get; internal set; }
		public bool enabled { get { return true; } }
		public int GetContacts(ContactPoint2D[] contacts)
		{
			int n = Math.Min(contacts.Length, this.contacts.Length);
			Array.Copy(this.contacts, contacts, n);
			return n;
		}
	}

	//---------------------------------------------------------------------
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;
		public static int velocityIterations { get; set; } = 8;
		public static int positionIterations { get; set; } = 3;
		public static bool autoSimulation { get; set; } = true;

		static readonly HashSet<long> s_ignoredLayers = new HashSet<long>();
		static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_ignoredPairs = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
		static Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> s_touching = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>();

		internal static void ResetState()
		{
			gravity = new Vector2(0f, -9.81f);
			queriesHitTriggers = true;
			s_ignoredLayers.Clear();
			s_ignoredPairs.Clear();
			s_touching.Clear();
		}

		static List<Collider2D> s_colliders = new List<Collider2D>();
		static int s_collidersVersion = -1;

		/// The live colliders; the list is gathered again only when objects changed.
		internal static List<Collider2D> Colliders()
		{
			if (s_collidersVersion != Engine.Version)
			{
				List<Collider2D> list = new List<Collider2D>();
				foreach (Object o in Engine.FindObjects(typeof(Collider2D), false))
				{
					Collider2D c = (Collider2D)o;
					if (c.Live) list.Add(c);
				}
				s_colliders = list;
				s_collidersVersion = Engine.Version;
			}
			return s_colliders;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			long key = Math.Min(layer1, layer2) * 64L + Math.Max(layer1, layer2);
			if (ignore) s_ignoredLayers.Add(key); else s_ignoredLayers.Remove(key);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignoredLayers.Contains(Math.Min(layer1, layer2) * 64L + Math.Max(layer1, layer2)); }
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
		{
			KeyValuePair<Collider2D, Collider2D> a = new KeyValuePair<Collider2D, Collider2D>(collider1, collider2), b = new KeyValuePair<Collider2D, Collider2D>(collider2, collider1);
			if (ignore) { s_ignoredPairs.Add(a); s_ignoredPairs.Add(b); }
			else { s_ignoredPairs.Remove(a); s_ignoredPairs.Remove(b); }
		}
		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) { return s_ignoredPairs.Contains(new KeyValuePair<Collider2D, Collider2D>(collider1, collider2)); }

		//---------------------------------------------------------------------
		// Queries

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Raycast(origin, direction, distance, layerMask, -Mathf.Infinity, Mathf.Infinity); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) { return Raycast(origin, direction, distance, layerMask, minDepth, Mathf.Infinity); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			List<RaycastHit2D> hits = RaycastAllList(origin, direction, distance, layerMask, minDepth, maxDepth);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAllList(origin, direction, Mathf.Infinity, DefaultRaycastLayers, -Mathf.Infinity, Mathf.Infinity).ToArray(); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAllList(origin, direction, distance, DefaultRaycastLayers, -Mathf.Infinity, Mathf.Infinity).ToArray(); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) { return RaycastAllList(origin, direction, distance, layerMask, -Mathf.Infinity, Mathf.Infinity).ToArray(); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results) { return RaycastNonAlloc(origin, direction, results, Mathf.Infinity, DefaultRaycastLayers); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance) { return RaycastNonAlloc(origin, direction, results, distance, DefaultRaycastLayers); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) { return RaycastNonAlloc(origin, direction, results, distance, layerMask, -Mathf.Infinity, Mathf.Infinity); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth) { return RaycastNonAlloc(origin, direction, results, distance, layerMask, minDepth, Mathf.Infinity); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth, float maxDepth)
		{
			List<RaycastHit2D> hits = RaycastAllList(origin, direction, distance, layerMask, minDepth, maxDepth);
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return Raycast(start, end - start, (end - start).magnitude, layerMask); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return RaycastAll(start, end - start, (end - start).magnitude); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) { return RaycastAll(start, end - start, (end - start).magnitude, layerMask); }
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results) { return RaycastNonAlloc(start, end - start, results, (end - start).magnitude); }
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask) { return RaycastNonAlloc(start, end - start, results, (end - start).magnitude, layerMask); }

		static bool InDepth(Collider2D c, float minDepth, float maxDepth)
		{
			float z = c.transform.position.z;
			return z >= minDepth && z <= maxDepth;
		}

		static bool Queryable(Collider2D c, int layerMask, float minDepth, float maxDepth)
		{
			return ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger) && InDepth(c, minDepth, maxDepth);
		}

		static List<RaycastHit2D> RaycastAllList(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f) return hits;
			foreach (Collider2D c in Colliders())
			{
				if (!Queryable(c, layerMask, minDepth, maxDepth)) continue;
				RaycastHit2D hit;
				if (RayShape(c, origin, dir, distance, out hit)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool RayShape(Collider2D c, Vector2 origin, Vector2 dir, float maxDistance, out RaycastHit2D hit)
		{
			hit = new RaycastHit2D();
			float best = float.PositiveInfinity;
			Vector2 bestNormal = Vector2.zero;
			CircleCollider2D circle = c as CircleCollider2D;
			if (circle != null)
			{
				Vector2 center = circle.WorldCenter;
				float r = circle.WorldRadius;
				Vector2 m = origin - center;
				if (m.sqrMagnitude <= r * r)
				{
					if (!queriesStartInColliders) return false;
					best = 0f; bestNormal = -dir;
				}
				else
				{
					float b = Vector2.Dot(m, dir), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
					if (b > 0f || disc < 0f) return false;
					best = -b - Mathf.Sqrt(disc);
					bestNormal = (origin + dir * best - center).normalized;
				}
			}
			else
			{
				bool closed;
				List<Vector2> pts = c.WorldPoints(out closed);
				if (pts == null || pts.Count < 2) return false;
				if (closed && PointInPolygon(pts, origin))
				{
					if (!queriesStartInColliders) return false;
					best = 0f; bestNormal = -dir;
				}
				else
				{
					int n = closed ? pts.Count : pts.Count - 1;
					for (int i = 0; i < n; i++)
					{
						Vector2 a = pts[i], b = pts[(i + 1) % pts.Count];
						float t;
						if (RaySegment(origin, dir, a, b, out t) && t < best)
						{
							best = t;
							Vector2 e = b - a;
							Vector2 normal = new Vector2(-e.y, e.x).normalized;
							if (Vector2.Dot(normal, dir) > 0f) normal = -normal;
							bestNormal = normal;
						}
					}
				}
			}
			if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
			hit.point = origin + dir * best;
			hit.normal = bestNormal;
			hit.distance = best;
			hit.fraction = float.IsPositiveInfinity(maxDistance) ? 0f : best / maxDistance;
			hit.centroid = hit.point;
			hit.collider = c;
			return true;
		}

		static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
		{
			t = 0f;
			Vector2 e = b - a;
			float denom = d.x * e.y - d.y * e.x;
			if (Mathf.Abs(denom) < 1E-9f) return false;
			Vector2 ao = a - o;
			t = (ao.x * e.y - ao.y * e.x) / denom;
			float u = (ao.x * d.y - ao.y * d.x) / denom;
			return t >= 0f && u >= 0f && u <= 1f;
		}

		static bool PointInPolygon(List<Vector2> pts, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
			{
				if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x) inside = !inside;
			}
			return inside;
		}

		static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float len = e.sqrMagnitude;
			if (len < 1E-12f) return a;
			return a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
		}

		internal static bool Contains(Collider2D c, Vector2 p)
		{
			CircleCollider2D circle = c as CircleCollider2D;
			if (circle != null) return (p - circle.WorldCenter).sqrMagnitude <= circle.WorldRadius * circle.WorldRadius;
			bool closed;
			List<Vector2> pts = c.WorldPoints(out closed);
			return closed && pts != null && pts.Count > 2 && PointInPolygon(pts, p);
		}

		/// Distance from a point to the collider's outline (0 inside closed shapes) and the closest outline point.
		static float DistanceTo(Collider2D c, Vector2 p, out Vector2 closest)
		{
			CircleCollider2D circle = c as CircleCollider2D;
			if (circle != null)
			{
				Vector2 d = p - circle.WorldCenter;
				float m = d.magnitude;
				closest = m > 0f ? circle.WorldCenter + d / m * circle.WorldRadius : p;
				return Mathf.Max(0f, m - circle.WorldRadius);
			}
			bool closed;
			List<Vector2> pts = c.WorldPoints(out closed);
			closest = p;
			if (pts == null || pts.Count == 0) return float.PositiveInfinity;
			if (pts.Count == 1) { closest = pts[0]; return (p - pts[0]).magnitude; }
			float best = float.PositiveInfinity;
			int n = closed ? pts.Count : pts.Count - 1;
			for (int i = 0; i < n; i++)
			{
				Vector2 q = ClosestOnSegment(p, pts[i], pts[(i + 1) % pts.Count]);
				float dist = (p - q).magnitude;
				if (dist < best) { best = dist; closest = q; }
			}
			if (closed && pts.Count > 2 && PointInPolygon(pts, p)) return 0f;
			return best;
		}

		internal static bool Touching(Collider2D a, Collider2D b)
		{
			if (!a.Live || !b.Live) return false;
			CircleCollider2D ca = a as CircleCollider2D, cb = b as CircleCollider2D;
			Vector2 closest;
			if (ca != null) return DistanceTo(b, ca.WorldCenter, out closest) <= ca.WorldRadius;
			if (cb != null) return DistanceTo(a, cb.WorldCenter, out closest) <= cb.WorldRadius;
			bool closedA, closedB;
			List<Vector2> pa = a.WorldPoints(out closedA), pb = b.WorldPoints(out closedB);
			if (pa == null || pb == null) return false;
			foreach (Vector2 p in pa) if (DistanceTo(b, p, out closest) <= 0.0001f) return true;
			foreach (Vector2 p in pb) if (DistanceTo(a, p, out closest) <= 0.0001f) return true;
			return FlatBounds(a).Overlaps(FlatBounds(b)) && SegmentsCross(pa, closedA, pb, closedB);
		}

		static bool SegmentsCross(List<Vector2> pa, bool closedA, List<Vector2> pb, bool closedB)
		{
			int na = closedA ? pa.Count : pa.Count - 1, nb = closedB ? pb.Count : pb.Count - 1;
			for (int i = 0; i < na; i++)
			{
				Vector2 a1 = pa[i], a2 = pa[(i + 1) % pa.Count];
				for (int j = 0; j < nb; j++)
				{
					Vector2 b1 = pb[j], b2 = pb[(j + 1) % pb.Count];
					float t;
					Vector2 d = a2 - a1;
					float len = d.magnitude;
					if (len > 0f && RaySegment(a1, d / len, b1, b2, out t) && t <= len) return true;
				}
			}
			return false;
		}

		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			foreach (Collider2D c in Colliders())
			{
				if (Queryable(c, layerMask, -Mathf.Infinity, Mathf.Infinity) && Contains(c, point)) return c;
			}
			return null;
		}
		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Colliders())
			{
				if (Queryable(c, layerMask, -Mathf.Infinity, Mathf.Infinity) && Contains(c, point)) list.Add(c);
			}
			return list.ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircle(point, radius, DefaultRaycastLayers); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Colliders())
			{
				Vector2 closest;
				if (Queryable(c, layerMask, -Mathf.Infinity, Mathf.Infinity) && DistanceTo(c, point, out closest) <= radius) list.Add(c);
			}
			return list.ToArray();
		}
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results) { return OverlapCircleNonAlloc(point, radius, results, DefaultRaycastLayers); }
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			int n = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, n);
			return n;
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB) { return OverlapArea(pointA, pointB, DefaultRaycastLayers); }
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
		{
			Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
			return all.Length > 0 ? all[0] : null;
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) { return OverlapAreaAll(pointA, pointB, DefaultRaycastLayers); }
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
		{
			Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
			Bounds area = new Bounds((min + max) * 0.5f, new Vector3(max.x - min.x, max.y - min.y, float.PositiveInfinity));
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Colliders())
			{
				Bounds b = c.bounds;
				b.extents = new Vector3(b.extents.x, b.extents.y, 1f);
				b.center = new Vector3(b.center.x, b.center.y, 0f);
				if (Queryable(c, layerMask, -Mathf.Infinity, Mathf.Infinity) && b.Intersects(new Bounds(new Vector3(area.center.x, area.center.y, 0f), new Vector3(area.size.x, area.size.y, 2f)))) list.Add(c);
			}
			return list.ToArray();
		}

		//---------------------------------------------------------------------
		// Simulation step

		internal static void Step(float dt)
		{
			if (!autoSimulation) return;
			List<Collider2D> colliders = Colliders();
			foreach (Object o in Engine.FindObjects(typeof(Rigidbody2D), false)) ((Rigidbody2D)o).Integrate(dt);
			// Only circles are pushed out of solid shapes; boxes, polygons and edges on dynamic
			// bodies pass through them, unlike in Unity.
			ResolveCircles(colliders);
			UpdateContacts(colliders);
		}

		static bool Ignored(Collider2D a, Collider2D b)
		{
			return s_ignoredPairs.Contains(new KeyValuePair<Collider2D, Collider2D>(a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
		}

		/// Keeps dynamic circles out of solid shapes: pushed out along the contact normal, velocity into the surface removed.
		static void ResolveCircles(List<Collider2D> colliders)
		{
			foreach (Collider2D c in colliders)
			{
				CircleCollider2D circle = c as CircleCollider2D;
				if (circle == null || circle.isTrigger) continue;
				Rigidbody2D body = circle.attachedRigidbody;
				if (body == null || body.isKinematic || !body.simulated) continue;
				foreach (Collider2D other in colliders)
				{
					if (other == c || other.isTrigger || Ignored(c, other)) continue;
					if (other.attachedRigidbody == body) continue;
					Vector2 center = circle.WorldCenter, closest;
					float r = circle.WorldRadius;
					float dist = DistanceTo(other, center, out closest);
					if (dist >= r || dist == 0f) continue;
					Vector2 normal = (center - closest).normalized;
					if (other.usedByEffector)
					{
						PlatformEffector2D effector = other.GetComponent<PlatformEffector2D>();
						if (effector != null && !effector.Blocks(normal)) continue;
					}
					body.position += normal * (r - dist);
					float into = Vector2.Dot(body.velocity, normal);
					if (into < 0f) body.velocity -= normal * into * (1f + Mathf.Max(circle.bounciness, other.bounciness));
				}
			}
		}

		static Rect FlatBounds(Collider2D c)
		{
			Bounds b = c.bounds;
			return Rect.MinMaxRect(b.min.x - 0.02f, b.min.y - 0.02f, b.max.x + 0.02f, b.max.y + 0.02f);
		}

		static void UpdateContacts(List<Collider2D> colliders)
		{
			Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> now = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>();
			Rect[] boxes = new Rect[colliders.Count];
			for (int i = 0; i < colliders.Count; i++) boxes[i] = FlatBounds(colliders[i]);
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider2D a = colliders[i];
				Rigidbody2D ra = a.attachedRigidbody;
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D b = colliders[j];
					Rigidbody2D rb = b.attachedRigidbody;
					if (ra == null && rb == null) continue;
					if (ra == rb) continue;
					if ((ra != null && !ra.simulated) || (rb != null && !rb.simulated)) continue;
					if (!boxes[i].Overlaps(boxes[j])) continue;
					if (Ignored(a, b)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (!Touching(a, b) && !TouchingWithSlop(a, b)) continue;
					now[new KeyValuePair<Collider2D, Collider2D>(a, b)] = trigger;
				}
			}
			foreach (KeyValuePair<KeyValuePair<Collider2D, Collider2D>, bool> pair in now)
			{
				bool was = s_touching.ContainsKey(pair.Key);
				Notify(pair.Key.Key, pair.Key.Value, pair.Value, was ? "Stay" : "Enter");
			}
			foreach (KeyValuePair<KeyValuePair<Collider2D, Collider2D>, bool> pair in s_touching)
			{
				if (!now.ContainsKey(pair.Key)) Notify(pair.Key.Key, pair.Key.Value, pair.Value, "Exit");
			}
			s_touching = now;
		}

		/// A circle pushed out of a surface this step still counts as touching it.
		static bool TouchingWithSlop(Collider2D a, Collider2D b)
		{
			CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
			if (circle == null) return false;
			Collider2D other = circle == a ? b : a;
			Vector2 closest;
			return DistanceTo(other, circle.WorldCenter, out closest) <= circle.WorldRadius + 0.01f;
		}

		static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
		{
			if (trigger)
			{
				Send(a, "OnTrigger" + phase + "2D", b);
				Send(b, "OnTrigger" + phase + "2D", a);
				return;
			}
			Send(a, "OnCollision" + phase + "2D", MakeCollision(a, b));
			Send(b, "OnCollision" + phase + "2D", MakeCollision(b, a));
		}

		static Collision2D MakeCollision(Collider2D self, Collider2D other)
		{
			Collision2D collision = new Collision2D { collider = other, otherCollider = self };
			Rigidbody2D rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			collision.relativeVelocity = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero);
			Vector2 closest;
			Vector2 from = self is CircleCollider2D ? self.WorldCenter : (Vector2)self.bounds.center;
			DistanceTo(other, from, out closest);
			Vector2 normal = (from - closest).sqrMagnitude > 1E-12f ? (from - closest).normalized : Vector2.up;
			collision.contacts = new ContactPoint2D[] { new ContactPoint2D { point = closest, normal = normal, collider = other, otherCollider = self } };
			return collision;
		}

		/// Messages go to the behaviours on the collider's object and on its rigidbody's object.
		static void Send(Collider2D c, string message, object arg)
		{
			if (!c.Live) return;
			GameObject go = c.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D body = c.attachedRigidbody;
			if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	//---------------------------------------------------------------------
	/// The 3D collider: only its enabled flag is used.
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// Bounds come from the transform alone, and center, size and radius are not used, unlike
		/// Unity's bounds, which follow the shape.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}
}
