// Stand-in for Unity (UnityEngine): objects, game objects, components, transforms, behaviours, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objName;
		internal bool destroyed;
		public virtual string name { get => objName; set => objName = value; }
		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		// Unity's fake null: a destroyed object equals null.
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o == null ? destroyed : ReferenceEquals(this, o);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => objName + " (" + GetType().Name + ")";
		internal Object Copy() => (Object)MemberwiseClone();
		public static void Destroy(Object o) => Runtime.Destroy(o);
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go) go.keep = true;
		}
		// Components of the type on active objects.
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject g in Runtime.objects)
				if (!g.destroyed && g.activeInHierarchy) foreach (Component c in g.components) if (c is T t && !c.destroyed) found.Add(t);
			return found.ToArray();
		}
		public static T Instantiate<T>(T original) where T : Object => Runtime.Instantiate(original, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			Runtime.Instantiate(original, (position, rotation));
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, placeholder, active = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;
		public GameObject(string name) {
			this.name = name;
			placeholder = Runtime.building > 0;
			transform = new Transform();
			transform.Attach(this);
			Runtime.objects.Add(this);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Runtime.ActiveChanged(this, was);
		}
		public T AddComponent<T>() where T : Component => (T)Runtime.AddComponent(this, typeof(T));
		internal T Get<T>() where T : class {
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return null;
		}
		// On a placeholder, an engine component nobody added is added blank.
		public T GetComponent<T>() where T : Component => Get<T>() ?? (placeholder ? Runtime.AddBlank(this, typeof(T)) as T : null);
		public T GetComponentInChildren<T>() where T : Component =>
			InChildren<T>(transform) ?? (placeholder ? Runtime.AddBlank(this, typeof(T)) as T : null);
		static T InChildren<T>(Transform t) where T : Component {
			if (!t.gameObject.activeInHierarchy) return null;
			T found = t.gameObject.Get<T>();
			foreach (Transform c in t.children) found ??= InChildren<T>(c);
			return found;
		}
		/// <summary>
		/// Compares the whole name only, so a path such as "a/b" finds nothing, while Unity's Find
		/// follows a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Runtime.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; private set; }
		internal virtual void Attach(GameObject go) { gameObject = go; go.components.Add(this); }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component, IEnumerable {
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		/// <summary>
		/// Write-only here, so code cannot read localRotation, while Unity's property can be read
		/// too.
		/// </summary>
		public Quaternion localRotation { set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 position {
			get => parentT is null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT is null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT is null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		internal Vector3 lossyScale => parentT is null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
		internal Vector3 forward => rotation * Vector3.forward;
		internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		internal Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}
		public void Translate(Vector3 v) => position += rotation * v;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (parentT == p) return;
			for (Transform a = p; a != null; a = a.parentT)
				if (a == this) return;
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(ps.x == 0 ? scl.x : scl.x / ps.x, ps.y == 0 ? scl.y : scl.y / ps.y, ps.z == 0 ? scl.z : scl.z / ps.z);
			}
			Runtime.ActiveChanged(gameObject, was);
		}
		internal void Detach() { parentT?.children.Remove(this); parentT = null; }
		internal void CopyLocal(Transform o) { localPos = o.localPos; localRot = o.localRot; localScl = o.localScl; }

		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		// Finds by path ("a/b/c") among children, inactive ones included; on a placeholder a missing child is made blank.
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next is null && t.gameObject.placeholder) {
					next = Runtime.Blank(part).transform;
					next.SetParent(t, false);
				}
				if (next is null) return null;
				t = next;
			}
			return t;
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field, so setting it calls no OnEnable or OnDisable, while Unity calls them when
		/// enabled changes.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, bornInBuild, seenVisible;

		public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartByName(methodName, null, false);
		public Coroutine StartCoroutine(string methodName, object value) => StartByName(methodName, value, true);
		Coroutine StartByName(string methodName, object value, bool withArg) {
			MethodInfo m = Runtime.FindMethod(GetType(), methodName, withArg ? 1 : 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Runtime.StartCoroutine(this, (IEnumerator)Runtime.Call(this, m, withArg ? new[] { value } : null), methodName);
		}
		public void StopCoroutine(string methodName) => Runtime.StopCoroutines(this, c => c.name == methodName);
		public void StopAllCoroutines() => Runtime.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Runtime.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Runtime.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Runtime.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
		public bool IsInvoking(string methodName) => Runtime.invokes.Exists(i => i.owner == this && i.name == methodName);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done, endOfFrame;
		internal int frame;
		internal float until = float.NegativeInfinity;
		internal Coroutine waitingOn;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
}
