// Stand-in for Unity's UnityEngine: colliders, CharacterController, Rigidbody, triggers and raycasts over a ground plane at y = 0, plain and headless.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		internal virtual Vector3 BoxCenter { get { return Vector3.zero; } }
		internal virtual Vector3 BoxSize { get { return Vector3.zero; } }

		// World axis-aligned box around the collider's shape, turned and scaled with its transform.
		public Bounds bounds {
			get {
				var t = transform;
				Vector3 s = t.lossyScale, size = BoxSize, h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
				Quaternion q = t.rotation;
				Vector3 ax = q * Vector3.right * h.x, ay = q * Vector3.up * h.y, az = q * Vector3.forward * h.z;
				var e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(t.TransformPoint(BoxCenter), e * 2f);
			}
		}
		internal bool Alive { get { return enabled && !destroyed && go.activeInHierarchy; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 BoxCenter { get { return center; } }
		internal override Vector3 BoxSize { get { return size; } }
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		internal override Vector3 BoxCenter { get { return center; } }
		internal override Vector3 BoxSize { get { float d = radius * 2f; return new Vector3(d, Mathf.Max(height, d), d); } }
	}

	// An upright capsule that moves only when told and stands on the ground plane.
	public class CharacterController : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		[NonSerialized] bool grounded;
		[NonSerialized] Vector3 lastVelocity;
		[NonSerialized] CollisionFlags flags;
		public bool isGrounded { get { return grounded; } }
		public Vector3 velocity { get { return lastVelocity; } }
		internal override Vector3 BoxCenter { get { return center; } }
		internal override Vector3 BoxSize { get { float d = radius * 2f; return new Vector3(d, Mathf.Max(height, d), d); } }

		// Moves sideways (x, then z): the part of a step that would enter a solid (enabled, non-trigger) collider that it does not
		// already overlap is dropped, so he slides along it. Then up or down, standing on the ground plane.
		public CollisionFlags Move(Vector3 motion) {
			if (!Alive) { Debug.LogWarning("CharacterController.Move called on inactive controller"); return CollisionFlags.None; }
			var t = transform;
			Vector3 before = t.position;
			var solids = Engine.comps.OfType<Collider>().Where(c => c.Alive && !c.isTrigger && !c.transform.IsChildOf(t)).Select(c => c.bounds).Where(b => !Overlap(bounds, b)).ToList();
			flags = CollisionFlags.None;
			foreach (var unit in new[] { Vector3.right, Vector3.forward }) {
				float m = unit.x * motion.x + unit.z * motion.z, d = m;
				Bounds from = bounds, swept = new Bounds(from.center + unit * (d / 2f), from.extents * 2f + unit * Mathf.Abs(d));
				foreach (var s in solids)
					if (Overlap(swept, s)) {
						Vector3 gap = m > 0f ? s.min - from.max : s.max - from.min;
						float room = unit.x * gap.x + unit.z * gap.z;
						d = m > 0f ? Mathf.Min(d, room) : Mathf.Max(d, room);
						flags = CollisionFlags.Sides;
					}
				t.position += unit * d;
			}
			// Vertical motion ignores every collider and stops only at the plane y = 0. In Unity,
			// colliders below or above block it and can ground the controller.
			t.position += new Vector3(0f, motion.y, 0f);
			float bottom = bounds.min.y;
			grounded = bottom < 1E-04f;
			if (grounded) t.position += new Vector3(0f, -bottom, 0f);
			flags |= grounded ? CollisionFlags.Below : CollisionFlags.None;
			lastVelocity = Time.deltaTime > 0f ? (t.position - before) / Time.deltaTime : Vector3.zero;
			return flags;
		}

		// deeper than a hair on every axis: a box resting against a face does not overlap it
		static bool Overlap(Bounds a, Bounds b) {
			Vector3 p = a.max - b.min, q = b.max - a.min;
			return p.x > 1E-04f && p.y > 1E-04f && p.z > 1E-04f && q.x > 1E-04f && q.y > 1E-04f && q.z > 1E-04f;
		}
	}

	public class Rigidbody : Component {
		public float mass = 1f;
		[field: NonSerialized] public Vector3 velocity { get; set; }
		[NonSerialized] Vector3 accel;

		// Kept until the next physics step, as Unity does (ForceMode.Force).
		public void AddForce(Vector3 force) { accel += force / mass; }

		internal void Integrate(float dt) {
			Vector3 v = velocity + (accel + Physics.gravity) * dt;
			transform.position += v * dt;
			var col = GetComponent<Collider>();
			float bottom = col != null && col.enabled ? col.bounds.min.y : transform.position.y;
			if (bottom < 0f) {
				transform.position += new Vector3(0f, -bottom, 0f);
				if (v.y < 0f) v.y = 0f;
			}
			velocity = v;
			accel = Vector3.zero;
		}
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		internal static void Reset() { touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		// Nearest collider box the ray enters within distance; boxes holding the origin are not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			Vector3 d = direction.normalized;
			float best = distance;
			foreach (var c in Engine.comps.OfType<Collider>())
				if (c.Alive && (layerMask & (1 << c.gameObject.layer)) != 0) {
					// This hits the world box around the collider, where Unity tests the
					// collider's own shape, such as a capsule's rounded ends.
					float t = c.bounds.Enter(origin, d);
					if (t >= 0f && t <= best) { best = t; hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t }; }
				}
			return hitInfo.collider != null;
		}

		// Rigidbodies move; then each controller, and each collider under its object, gets OnTriggerEnter for every
		// collider (outside that hierarchy, one of the two a trigger) it starts to overlap; the other object hears of the controller itself.
		internal static void Simulate(float dt) {
			foreach (var rb in Engine.comps.OfType<Rigidbody>().ToArray()) if (rb.live) rb.Integrate(dt);
			var boxes = Engine.comps.OfType<Collider>().Where(c => c.Alive).Select(c => (c, b: c.bounds)).ToList();
			var now = new HashSet<(int, int)>();
			var enter = new List<(Collider, Collider)>();
			// Trigger entries are found only for character controllers, and OnTriggerStay or
			// OnTriggerExit are never sent; Unity also reports Rigidbody pairs and sends both.
			foreach (var cc in boxes.Select(p => p.c).OfType<CharacterController>().ToList()) {
				var owner = cc.transform;
				foreach (var m in boxes.Where(p => p.c.transform.IsChildOf(owner)))
					foreach (var o in boxes)
						if ((m.c.isTrigger || o.c.isTrigger) && !o.c.transform.IsChildOf(owner) && m.b.Intersects(o.b)) {
							var key = (m.c.GetInstanceID(), o.c.GetInstanceID());
							if (now.Add(key) && !touching.Contains(key)) enter.Add((m.c, o.c));
						}
			}
			touching = now;
			foreach (var (m, o) in enter) {
				if (m.destroyed || o.destroyed) continue;
				Msg.Send(m.gameObject, "OnTriggerEnter", o, SendMessageOptions.DontRequireReceiver);
				if (m is CharacterController) Msg.Send(o.gameObject, "OnTriggerEnter", m, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
