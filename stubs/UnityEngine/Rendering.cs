// Stand-in for Unity (UnityEngine): cameras, renderers, materials, text, animation and audio kept as state; nothing is drawn or played.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Only CustomAxis exists, so every new camera starts with it. Unity's enum begins with
	/// Default.
	/// </summary>
	public enum TransparencySortMode { CustomAxis }

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60;
		/// <summary>
		/// Internal here, so game code cannot read or set it. Unity's is public.
		/// </summary>
		internal float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public TransparencySortMode transparencySortMode;

		// The first enabled camera tagged "MainCamera" on an active object, as in Unity.
		public static Camera main {
			get {
				foreach (GameObject g in Runtime.objects)
					if (!g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy && g.Get<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}
		/// <summary>
		/// Read-only here, always derived from the rect and the screen size. Unity's can also be
		/// set.
		/// </summary>
		public float aspect => rect.width * Screen.width / (rect.height * Screen.height);
		float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3(0.5f + l.x / (2 * h * aspect), 0.5f + l.y / (2 * h), l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			float h = HalfHeight(position.z);
			return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * 2 * h * aspect, (position.y - 0.5f) * 2 * h, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}
		Vector3 ScreenToViewport(Vector3 p) => new Vector3((p.x / Screen.width - rect.x) / rect.width, (p.y / Screen.height - rect.y) / rect.height, p.z);
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewport(position));
		// From the near plane: along the view axis when orthographic, away from the eye when perspective.
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 v = ScreenToViewport(position);
			v.z = nearClipPlane;
			Vector3 o = ViewportToWorldPoint(v);
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		MaterialPropertyBlock block;
		internal override void Attach(GameObject go) {
			base.Attach(go);
			if (go.placeholder) sharedMaterial = (Material)Runtime.Asset(typeof(Material), go.name);
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties.Copy();

		// No meshes here: a renderer fills its unit box scaled by the transform; a text fills its characters.
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				TextMesh t = gameObject.Get<TextMesh>();
				if (t is null) return new Bounds(transform.position, s);
				string[] lines = (t.text ?? "").Split('\n');
				int longest = 0;
				foreach (string l in lines) longest = Math.Max(longest, l.Length);
				return new Bounds(transform.position, new Vector3(longest * 0.6f * t.characterSize * s.x, lines.Length * t.characterSize * t.lineSpacing * s.y, 0));
			}
		}

		// Inside the main camera's view, on a layer it draws.
		public bool isVisible {
			// Unity counts a renderer visible to any camera, not only the main one.
			get {
				Camera cam = Camera.main;
				if (cam is null || !enabled || !gameObject.activeInHierarchy || (cam.cullingMask & (1 << gameObject.layer)) == 0) return false;
				Bounds b = bounds;
				float x0 = float.MaxValue, x1 = float.MinValue, y0 = float.MaxValue, y1 = float.MinValue, z1 = float.MinValue;
				for (int i = 0; i < 8; i++) {
					Vector3 v = cam.WorldToViewportPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
					x0 = Math.Min(x0, v.x); x1 = Math.Max(x1, v.x);
					y0 = Math.Min(y0, v.y); y1 = Math.Max(y1, v.y);
					z1 = Math.Max(z1, v.z);
				}
				return x1 >= 0 && x0 <= 1 && y1 >= 0 && y0 <= 1 && z1 >= cam.nearClipPlane;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[2];
		public void SetVertexCount(int count) => Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) {
			if (index < 0 || index >= positions.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
			else positions[index] = position;
		}
	}

	public class Material : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;
		internal Material() { }
		/// <summary>
		/// Write-only here. Unity's can also be read back from _Color.
		/// </summary>
		public Color color { set => SetColor("_Color", value); }
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
		public void SetColor(string name, Color value) => colors[name] = value;
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
	}

	public class MaterialPropertyBlock {
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetFloat(string name, float value) => floats[name] = value;
		public void SetColor(string name, Color value) => colors[name] = value;
		public void Clear() { floats.Clear(); colors.Clear(); }
		internal MaterialPropertyBlock Copy() => new MaterialPropertyBlock { floats = new Dictionary<string, float>(floats), colors = new Dictionary<string, Color>(colors) };
	}

	public class Texture : Object { }

	public class Font : Object { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component {
		public string text = "";
		public Font font;
		public float characterSize = 1, lineSpacing = 1;
	}

	public class ParticleSystem : Component {
		public void Play() { }
	}

	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

	public enum WrapMode { Default = 0, Once = 1 }

	public class AnimationClip : Object {
		// Settable here: the host gives clips their length, there being no curves to measure.
		public float length;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState {
		public string name { get; }
		public AnimationClip clip { get; }
		public float time, speed = 1, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; wrapMode = clip.wrapMode; }
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
		public float length => clip.length;
		/// <summary>
		/// Write-only here. Unity's can also be read.
		/// </summary>
		public float normalizedTime { set => time = value * length; }
		public static implicit operator bool(AnimationState s) => !(s is null);
		public static bool operator ==(AnimationState a, AnimationState b) => ReferenceEquals(a, b);
		public static bool operator !=(AnimationState a, AnimationState b) => !ReferenceEquals(a, b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
	}

	// Legacy animation: named states keep time and play state; nothing is sampled.
	public class Animation : Behaviour, IEnumerable {
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public AnimationCullingType cullingType;

		internal override void Attach(GameObject go) { base.Attach(go); Runtime.animations.Add(this); }
		internal void CopyFrom(Animation o) {
			enabled = o.enabled;
			clip = o.clip;
			cullingType = o.cullingType;
			states = o.states.ConvertAll(s => s.Copy());
		}
		// A placeholder has every clip asked for, blank (length 0).
		AnimationState State(string name) {
			AnimationState s = states.Find(x => x.name == name);
			if (s is null && gameObject.placeholder) states.Add(s = new AnimationState(name, new AnimationClip { name = name }));
			return s;
		}
		public AnimationState this[string name] => State(name);
		public void AddClip(AnimationClip clip, string newName) {
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(newName, clip));
		}
		public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
		public bool IsPlaying(string name) => states.Exists(s => s.name == name && s.enabled);

		public bool Play() => clip != null && Play(clip.name);
		// Stops the other states of its layer; a state already playing is not rewound.
		public bool Play(string animation) {
			AnimationState s = State(animation);
			if (s is null) { Debug.LogWarning("The AnimationState '" + animation + "' could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states) if (o != s && o.layer == s.layer && o.enabled) { o.enabled = false; o.time = 0; }
			if (!s.enabled) s.time = 0;
			s.enabled = true;
			s.weight = 1;
			return true;
		}
		/// <summary>
		/// There is no fade: the state starts at full weight at once and the others on its layer
		/// stop. Unity blends them over fadeLength, which is 0.3 s by default.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		public void Rewind(string name) { if (State(name) is AnimationState s) s.time = 0; }

		internal void Advance(float dt) {
			if (!enabled || destroyed || !gameObject.activeInHierarchy) return;
			foreach (AnimationState s in states) {
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if ((s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once) && s.time >= s.length) { s.enabled = false; s.time = 0; }
			}
		}
	}

	// Nothing is animated.
	public class Animator : Behaviour {
		public void Play(string stateName, int layer, float normalizedTime) { }
	}

	public class AudioClip : Object {
		// Settable here: the host gives clips their length, there being no sound data.
		public float length;
	}

	public class AudioSource : Behaviour {
		float vol = 1, started = float.NaN;
		public AudioClip clip;
		public float pitch = 1;
		public bool loop, mute;
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		// Plays for the clip's length in real time (audio ignores timeScale).
		public bool isPlaying => !float.IsNaN(started) && clip != null && (loop || Time.realtimeSinceStartup - started < clip.length / Math.Abs(pitch));
		public void Play() => started = Time.realtimeSinceStartup;
		public void Stop() => started = float.NaN;
	}

	public class AudioListener : Behaviour { }
}
