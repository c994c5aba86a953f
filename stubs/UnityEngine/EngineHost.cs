// Stand-in for Unity (UnityEngine): the player loop, life cycle, scenes, Instantiate and the host's handle (EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		public static void RegisterScene(string name, Action build) => Runtime.scenes[name] = build;
		public static void LoadScene(string name) => Runtime.LoadNow(name);
		public static void Step() => Runtime.Frame();
		static int Frames(float seconds) => (int)Math.Ceiling(seconds / Runtime.Step - 1e-3);
		public static void Run(float seconds) {
			for (int n = Frames(seconds); n > 0; n--) Runtime.Frame();
		}
		public static void Tap(Vector2 screenPoint, Vector2 offset = default, float seconds = 0) => Input.AddTap(screenPoint, offset, Frames(seconds));
		public static void Key(KeyCode key) => Input.AddKey(key);
		public static Action<string> Log = Console.WriteLine;
		public static void Reset() => Runtime.Reset();
		public static string CurrentScene => Runtime.scene;
	}

	internal sealed class Invocation {
		internal MonoBehaviour owner;
		internal string name;
		internal MethodInfo method;
		internal float time, rate;
		internal int frame;
	}

	internal static class Runtime {
		internal const float Step = 1f / 30;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Animation> animations = new List<Animation>();
		// Every live collider, so the physics queries need not walk every object.
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, HashSet<int>> assigned = new Dictionary<Type, HashSet<int>>();
		// Awakes held back while a scene builder runs or a copy is being made.
		static List<MonoBehaviour> deferred;
		// Above 0 while a scene is built: objects made then are placeholders.
		internal static int building;
		internal static string scene, pendingScene;

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

		internal static void Frame() {
			Time.frameCount++;
			// Every frame advances game time by exactly 1/30 s times Time.timeScale; in Unity
			// deltaTime follows the real duration of the frame.
			double dt = 1.0 / 30 * Time.timeScale;
			Time.deltaTime = (float)dt;
			Time.clock += dt;
			Time.realClock += 1.0 / 30;
			Input.NextFrame();
			for (int i = 0; i < behaviours.Count; i++) {
				MonoBehaviour mb = behaviours[i];
				if (mb.started || !mb.awoken || !Live(mb)) continue;
				mb.started = true;
				if (mb.bornInBuild) building++;
				try { Send(mb, "Start"); } finally { if (mb.bornInBuild) building--; }
			}
			// Unlike Unity's player loop, this frame sends no FixedUpdate and runs no physics step
			// between the messages.
			Each("Update");
			RunInvokes();
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.waitingOn == null && !co.endOfFrame && co.frame < Time.frameCount && Time.time >= co.until) Advance(co);
			foreach (Animation a in animations.ToArray()) a.Advance(Time.deltaTime);
			Each("LateUpdate");
			Visibility();
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.endOfFrame) { co.endOfFrame = false; Advance(co); }
			Flush();
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				LoadNow(s);
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			animations.RemoveAll(a => a.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

		static void Each(string message) {
			int n = behaviours.Count;
			for (int i = 0; i < n; i++) {
				MonoBehaviour mb = behaviours[i];
				if (!mb.started || !Live(mb)) continue;
				MethodInfo m = FindMethod(mb.GetType(), message, 0);
				if (m != null) Call(mb, m, null);
			}
		}

		static void Visibility() {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (!mb.started || !Live(mb)) continue;
				MethodInfo on = FindMethod(mb.GetType(), "OnBecameVisible", 0), off = FindMethod(mb.GetType(), "OnBecameInvisible", 0);
				Renderer r = on == null && off == null ? null : mb.gameObject.Get<Renderer>();
				if (r == null || r.isVisible == mb.seenVisible) continue;
				mb.seenVisible = !mb.seenVisible;
				MethodInfo m = mb.seenVisible ? on : off;
				if (m != null) Call(mb, m, null);
			}
		}

		// Most-derived declaration, private and base-class methods included.
		internal static MethodInfo FindMethod(Type type, string name, int argc) {
			if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
			return methods[(type, name, argc)] = found;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args) {
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
		}

		static void Send(MonoBehaviour mb, string message) {
			MethodInfo m = FindMethod(mb.GetType(), message, 0);
			if (m != null && Call(mb, m, null) is IEnumerator e) StartCoroutine(mb, e, null);
		}

		internal static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

		// ---- life cycle ----
		internal static Component AddComponent(GameObject go, Type t) {
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (!go.components.Exists(c => r.type.IsInstanceOfType(c) && !c.destroyed)) AddComponent(go, r.type);
			return Create(go, t);
		}

		static Component Create(GameObject go, Type t) {
			Component c = (Component)Activator.CreateInstance(t, true);
			c.Attach(go);
			if (!IsEngine(t)) Defaults(c);
			if (c is MonoBehaviour mb) {
				mb.bornInBuild = building > 0;
				behaviours.Add(mb);
				if (deferred != null) deferred.Add(mb);
				else TryAwake(mb);
			}
			return c;
		}

		internal static Component AddBlank(GameObject go, Type t) {
			Type c = Concrete(t);
			return c == null ? null : AddComponent(go, c);
		}

		// The engine class a blank of type t is made of; none for game types.
		static Type Concrete(Type t) =>
			!IsEngine(t) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) ? null
			: t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t.IsAbstract ? null : t;

		static void TryAwake(MonoBehaviour mb) {
			if (deferred != null || mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			if (mb.bornInBuild || mb.gameObject.placeholder) Fill(mb);
			Send(mb, "Awake");
		}

		static void EndDeferral(List<MonoBehaviour> list) {
			deferred = null;
			foreach (MonoBehaviour mb in list) TryAwake(mb);
		}

		internal static void ActiveChanged(GameObject go, bool was) {
			bool now = go.activeInHierarchy;
			if (was == now) return;
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour mb)) continue;
				if (now) TryAwake(mb);
				else StopCoroutines(mb, co => true);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.active) ActiveChanged(child.gameObject, was);
		}

		internal static void Destroy(Object o) {
			if (o && !doomed.Contains(o)) doomed.Add(o);
		}

		static void Flush() {
			while (doomed.Count > 0) {
				Object[] list = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		static void DestroyNow(Object o) {
			// A Transform is skipped without a message here; Unity also refuses to destroy a
			// Transform, but it logs an error saying this is not permitted.
			if (o.destroyed || o is Transform) return;
			if (o is GameObject g) {
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) Kill(c);
				g.transform.Detach();
			} else if (o is Component c) {
				c.gameObject.components.Remove(c);
				Kill(c);
			}
			o.destroyed = true;
		}

		static void Kill(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				StopCoroutines(mb, co => true);
				invokes.RemoveAll(i => i.owner == mb);
			}
		}

		// ---- scenes ----
		internal static void LoadNow(string name) {
			if (!scenes.TryGetValue(name, out Action build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent is null && !g.keep) DestroyNow(g);
			scene = name;
			building++;
			List<MonoBehaviour> list = deferred = new List<MonoBehaviour>();
			try { build(); }
			finally {
				EndDeferral(list);
				building--;
			}
			// Objects that destroy themselves in Awake (duplicate singletons) go before any Start, as in Unity.
			Flush();
		}

		internal static void Reset() {
			foreach (GameObject g in objects) if (!g.destroyed) DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			animations.Clear();
			colliders.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			scenes.Clear();
			scene = pendingScene = null;
			deferred = null;
			building = 0;
			Time.frameCount = 0;
			Time.clock = Time.realClock = Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.Clear();
			Random.InitState(0);
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			SocialPlatforms.Local.Clear();
			PlayerPrefs.Reload();
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name) {
			if (routine == null) return null;
			if (!mb.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, routine = routine, name = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co) {
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (co.done) return;
			if (!more) {
				co.done = true;
				foreach (Coroutine w in co.waiters)
					if (!w.done && w.waitingOn == co) { w.waitingOn = null; Advance(w); }
				return;
			}
			co.frame = Time.frameCount;
			co.until = float.NegativeInfinity;
			switch (co.routine.Current) {
				case WaitForSeconds w: co.until = Time.time + w.seconds; break;
				case WaitForEndOfFrame _: co.endOfFrame = true; break;
				case Coroutine c: Wait(co, c); break;
				case IEnumerator e: Wait(co, StartCoroutine(co.owner, e, null)); break;
			}
		}

		static void Wait(Coroutine co, Coroutine on) {
			if (on == null || on.done) return;
			co.waitingOn = on;
			on.waiters.Add(co);
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which) {
			foreach (Coroutine co in coroutines) if (co.owner == mb && !co.done && which(co)) co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) {
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add(new Invocation { owner = mb, name = name, method = m, time = Time.time + time, rate = rate, frame = Time.frameCount });
		}

		static void RunInvokes() {
			foreach (Invocation i in invokes.Where(i => i.time <= Time.time && i.frame < Time.frameCount).OrderBy(i => i.time).ToArray()) {
				do {
					if (!invokes.Contains(i)) break;
					if (i.rate < 0) invokes.Remove(i);
					else i.time += i.rate;
					Call(i.owner, i.method, null);
				} while (i.rate > 0 && i.time <= Time.time);
			}
		}

		// ---- Instantiate ----
		internal static T Instantiate<T>(T original, (Vector3 pos, Quaternion rot)? at) where T : Object {
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null) return (T)original.Copy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool own = deferred == null;
			List<MonoBehaviour> list = deferred ??= new List<MonoBehaviour>();
			try {
				GameObject copy = CloneTree(src, map);
				copy.name = src.name + "(Clone)";
				Transform t = copy.transform;
				t.localPosition = at?.pos ?? src.transform.position;
				t.localRotation = at?.rot ?? src.transform.rotation;
				foreach (KeyValuePair<Object, Object> p in map)
					if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
				return (T)map[original];
			} finally {
				if (own) EndDeferral(list);
			}
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name) { layer = src.layer, tag = src.tag, active = src.active };
			g.placeholder |= src.placeholder;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.CopyLocal(src.transform);
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.destroyed) map[c] = Create(g, c.GetType());
			foreach (Transform child in src.transform.children) {
				GameObject k = CloneTree(child.gameObject, map);
				k.transform.SetParent(g.transform, false);
			}
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			if (from is Animation a) { ((Animation)to).CopyFrom(a); return; }
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in IsEngine(t) ? t.GetFields(All) : Serialized(t))
					if (!f.IsStatic && !f.IsInitOnly) f.SetValue(to, Convert(f.GetValue(from), map));
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		// A serialized value as Unity copies it: object references remapped into the copy, lists, arrays and
		// [Serializable] classes copied.
		static object Convert(object v, Dictionary<Object, Object> map) {
			switch (v) {
				case Object o: return map.TryGetValue(o, out Object c) ? c : o;
				case Array a:
					Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(Convert(a.GetValue(i), map), i);
					return copy;
				case IList l when IsList(v.GetType()):
					IList list = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) list.Add(Convert(e, map));
					return list;
			}
			if (v is null || v is string || v.GetType().IsValueType || !Storable(v.GetType())) return v;
			object n = Activator.CreateInstance(v.GetType(), true);
			foreach (FieldInfo f in Serialized(v.GetType())) f.SetValue(n, Convert(f.GetValue(v), map));
			return n;
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		// Field types Unity serializes.
		static bool Storable(Type t) =>
			t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| t.IsArray && Storable(t.GetElementType()) || IsList(t) && Storable(t.GetGenericArguments()[0])
			|| t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;

		static FieldInfo[] Serialized(Type t) {
			if (!serialized.TryGetValue(t, out FieldInfo[] fs))
				serialized[t] = fs = t.GetFields(All).Where(f => !f.IsStatic && !f.IsInitOnly
					&& (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Storable(f.FieldType)).ToArray();
			return fs;
		}

		// Unity's serializer leaves no serialized string, array, list or [Serializable] object null.
		static void Defaults(object o) {
			for (Type t = o.GetType(); t != typeof(object) && !IsEngine(t); t = t.BaseType)
				foreach (FieldInfo f in Serialized(t)) {
					Type ft = f.FieldType;
					if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || !(f.GetValue(o) is null)) continue;
					object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft, true);
					if (!ft.IsArray && !IsList(ft) && ft != typeof(string)) Defaults(v);
					f.SetValue(o, v);
				}
		}

		// ---- placeholders ----
		internal static GameObject Blank(string name) {
			GameObject g = new GameObject(name);
			g.placeholder = true;
			return g;
		}

		internal static Object Asset(Type t, string name) {
			Object a = (Object)Activator.CreateInstance(t, true);
			a.name = name;
			return a;
		}

		// Unassigned serialized object fields get a blank object named after the field, except fields the
		// component's own code assigns (e.g. "if(thisTransform==null) thisTransform=transform;").
		static void Fill(MonoBehaviour mb) {
			if (IsEngine(mb.GetType())) return;
			for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in Serialized(t)) {
					Type ft = f.FieldType;
					if (!typeof(Object).IsAssignableFrom(ft) || !(f.GetValue(mb) is null) || AssignedInCode(mb.GetType()).Contains(f.MetadataToken)) continue;
					Object blank = null;
					if (ft == typeof(GameObject) || ft == typeof(Transform) || Concrete(ft) != null && typeof(Component).IsAssignableFrom(ft)) {
						GameObject g = Blank(f.Name);
						g.transform.SetParent(mb.transform, false);
						blank = ft == typeof(GameObject) ? g : ft == typeof(Transform) ? g.transform : AddComponent(g, Concrete(ft));
					} else if (!typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(GameObject)) {
						blank = Asset(ft, f.Name);
					}
					// In Unity a serialized reference left unassigned stays null, and using it
					// throws; here it points at this blank object or asset instead.
					if (!(blank is null)) f.SetValue(mb, blank);
				}
		}

		// Fields stored to (stfld) by the methods of the class, its base classes and their nested (iterator, lambda) classes.
		static HashSet<int> AssignedInCode(Type type) {
			if (assigned.TryGetValue(type, out HashSet<int> set)) return set;
			set = new HashSet<int>();
			for (Type t = type; t != null && !IsEngine(t); t = t.BaseType) Scan(t, set);
			return assigned[type] = set;
		}

		static void Scan(Type t, HashSet<int> set) {
			foreach (MethodInfo m in t.GetMethods(All)) {
				byte[] il = m.GetMethodBody()?.GetILAsByteArray();
				if (il == null) continue;
				for (int i = 0; i + 4 < il.Length; i++) {
					if (il[i] != 0x7D || il[i + 4] != 0x04) continue;
					try { set.Add(t.Module.ResolveField(BitConverter.ToInt32(il, i + 1)).MetadataToken); }
					catch (ArgumentException) { }
				}
			}
			foreach (Type n in t.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)) Scan(n, set);
		}
	}

	public static class Time {
		internal static double clock, realClock;
		internal static int frameCount;
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time => (float)clock;
		/// <summary>
		/// Real time here is the frame count times 1/30 s and ignores timeScale; in Unity
		/// realtimeSinceStartup follows the wall clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)realClock;
	}

	public static class Debug {
		/// <summary>
		/// Fixed to false here; in Unity it is true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => false;
		/// <summary>
		/// Every message becomes plain text for EngineHost.Log, with warnings and errors marked
		/// only by a prefix; Unity's console keeps the log type and a stack trace separate.
		/// </summary>
		public static void Log(object message) => EngineHost.Log?.Invoke(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Log("Warning: " + message);
		public static void LogError(object message) => Log("Error: " + message);
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
	}

	public static class SceneManager {
		public static Scene GetActiveScene() => new Scene { name = Runtime.scene };
		// Deferred to the end of the frame, as Unity does.
		public static void LoadScene(string sceneName) {
			if (Runtime.scenes.ContainsKey(sceneName)) Runtime.pendingScene = sceneName;
			else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
		}
	}
}
