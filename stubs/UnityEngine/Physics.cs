// Stand-in for Unity (UnityEngine): physics queries against box and capsule colliders; bodies and joints as plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Holds only the collider and the distance. Unity's hit also gives the point, the normal and
	/// more, none of which is filled here.
	/// </summary>
	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		// The body's transform when the collider belongs to a Rigidbody, as in Unity.
		public Transform transform => collider is null ? null : (collider.attachedRigidbody?.transform ?? collider.transform);
	}

	public static class Physics {
		static IEnumerable<Collider> Colliders(int layerMask) {
			foreach (Collider c in Runtime.colliders)
				if (!c.destroyed && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject.activeInHierarchy) yield return c;
		}

		static IEnumerable<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
			direction = direction.normalized;
			foreach (Collider c in Colliders(layerMask))
				if (c.Cast(origin, direction, radius, out float t, out bool inside) && (inside ? radius > 0 : t <= maxDistance))
					yield return new RaycastHit { collider = c, distance = t };
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = Cast(origin, 0, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
			return !(hitInfo.collider is null);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		/// <summary>
		/// Hits come sorted nearest first here, an order Unity's all-hits queries do not promise.
		/// </summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) =>
			Cast(origin, radius, direction, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Colliders(layerMask).Select(c => (c, d: c.Distance(position))).Where(p => p.d <= radius).OrderBy(p => p.d).Select(p => p.c).ToArray();
	}

	public abstract class Collider : Component {
		public bool enabled = true;
		internal override void Attach(GameObject go) { base.Attach(go); Runtime.colliders.Add(this); }
		public PhysicMaterial material;
		internal Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; !(t is null); t = t.parent)
					if (t.gameObject.Get<Rigidbody>() is Rigidbody r) return r;
				return null;
			}
		}
		public abstract Bounds bounds { get; }
		// Entry distance along a unit direction of a sphere of the given radius (0: a ray); inside when it starts overlapping.
		internal abstract bool Cast(Vector3 o, Vector3 d, float radius, out float t, out bool inside);
		internal abstract float Distance(Vector3 p);
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default;
			if (!enabled || !gameObject.activeInHierarchy || !Cast(ray.origin, ray.direction, 0, out float t, out bool inside) || inside || t > maxDistance) return false;
			hitInfo = new RaycastHit { collider = this, distance = t };
			return true;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;

		void Box(out Vector3 c, out Vector3[] axes, out Vector3 half) {
			Transform t = transform;
			Quaternion r = t.rotation;
			c = t.TransformPoint(center);
			axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
			Vector3 s = Vector3.Scale(size, t.lossyScale);
			half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
		}
		public override Bounds bounds {
			get {
				Box(out Vector3 c, out Vector3[] a, out Vector3 h);
				Vector3 e = Vector3.zero;
				for (int i = 0; i < 3; i++) e += new Vector3(Math.Abs(a[i].x), Math.Abs(a[i].y), Math.Abs(a[i].z)) * h[i];
				return new Bounds(c, e * 2);
			}
		}
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out bool inside) {
			Box(out Vector3 c, out Vector3[] a, out Vector3 half);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			t = 0;
			inside = false;
			for (int i = 0; i < 3; i++) {
				float e = Vector3.Dot(a[i], c - o), f = Vector3.Dot(a[i], d), h = half[i] + radius;
				if (Math.Abs(f) > 1e-7f) {
					float t1 = (e + h) / f, t2 = (e - h) / f;
					tmin = Math.Max(tmin, Math.Min(t1, t2));
					tmax = Math.Min(tmax, Math.Max(t1, t2));
				} else if (Math.Abs(e) > h) return false;
			}
			if (tmin > tmax || tmax < 0) return false;
			inside = tmin < 0;
			t = inside ? 0 : tmin;
			return true;
		}
		internal override float Distance(Vector3 p) {
			Box(out Vector3 c, out Vector3[] a, out Vector3 half);
			Vector3 q = c;
			for (int i = 0; i < 3; i++) q += a[i] * Mathf.Clamp(Vector3.Dot(a[i], p - c), -half[i], half[i]);
			return Vector3.Distance(p, q);
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public int direction = 1;

		void Segment(out Vector3 p1, out Vector3 p2, out float r) {
			Transform t = transform;
			Vector3 s = t.lossyScale, axis = Vector3.zero;
			axis[direction] = 1;
			float hs = Math.Abs(s[direction]);
			r = radius * Math.Max(Math.Abs(s[(direction + 1) % 3]), Math.Abs(s[(direction + 2) % 3]));
			float half = Math.Max(height * hs * 0.5f - r, 0);
			Vector3 c = t.TransformPoint(center), a = t.rotation * axis;
			p1 = c - a * half;
			p2 = c + a * half;
		}
		public override Bounds bounds {
			get {
				Segment(out Vector3 p1, out Vector3 p2, out float r);
				Vector3 d = p2 - p1;
				return new Bounds((p1 + p2) * 0.5f, new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z)) + Vector3.one * 2 * r);
			}
		}
		static float SegmentDistance(Vector3 p, Vector3 p1, Vector3 p2) {
			Vector3 ab = p2 - p1;
			float l = ab.sqrMagnitude, k = l < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(p - p1, ab) / l);
			return Vector3.Distance(p, p1 + ab * k);
		}
		internal override float Distance(Vector3 p) {
			Segment(out Vector3 p1, out Vector3 p2, out float r);
			return Math.Max(SegmentDistance(p, p1, p2) - r, 0);
		}
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out bool inside) {
			Segment(out Vector3 p1, out Vector3 p2, out float r);
			r += radius;
			t = 0;
			inside = SegmentDistance(o, p1, p2) <= r;
			if (inside) return true;
			float best = float.PositiveInfinity;
			foreach (Vector3 p in new[] { p1, p2 }) {
				Vector3 oc = o - p;
				float b = Vector3.Dot(d, oc), h = b * b - (oc.sqrMagnitude - r * r);
				if (h >= 0 && -b - (float)Math.Sqrt(h) >= 0) best = Math.Min(best, -b - (float)Math.Sqrt(h));
			}
			Vector3 ba = p2 - p1, oa = o - p1;
			float baba = ba.sqrMagnitude, bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float qa = baba - bard * bard, qb = baba * Vector3.Dot(d, oa) - baoa * bard, qc = baba * oa.sqrMagnitude - baoa * baoa - r * r * baba;
			float disc = qb * qb - qa * qc;
			if (qa > 1e-9f && disc >= 0) {
				float tc = (-qb - (float)Math.Sqrt(disc)) / qa, y = baoa + tc * bard;
				if (tc >= 0 && y > 0 && y < baba) best = Math.Min(best, tc);
			}
			t = best;
			return best < float.PositiveInfinity;
		}
	}

	[Flags]
	public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

	/// <summary>
	/// Nothing moves, because there is no simulation: mass, drag and gravity have no effect. A body
	/// sleeps only after Sleep(), while Unity moves bodies and puts resting ones to sleep by
	/// itself.
	/// </summary>
	public class Rigidbody : Component {
		public float mass = 1, drag, angularDrag = 0.05f, sleepThreshold = 0.005f;
		public int solverIterationCount = 6;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		bool sleeping;
		/// <summary>
		/// Read-only here, following the transform. Unity's can also be set.
		/// </summary>
		public Vector3 position { get => transform.position; }
		public bool IsSleeping() => sleeping;
		public void Sleep() => sleeping = true;
		public void WakeUp() => sleeping = false;
	}

	/// <summary>
	/// Joins nothing: no forces hold the two bodies together, unlike Unity's joint.
	/// </summary>
	public class FixedJoint : Component {
		public Rigidbody connectedBody;
		public Vector3 axis = Vector3.right, anchor;
	}

	public class PhysicMaterial : Object { }
}
