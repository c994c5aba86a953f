// Stand-in for Unity (UnityEngine): input set by the host for the coming frames, screen, application, prefs, resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public enum TouchPhase { Began, Ended, Canceled }

	public enum KeyCode {
		Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, C = 99, D = 100, X = 120, Z = 122,
		RightArrow = 275, LeftArrow = 276
	}

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		sealed class FrameInput {
			internal Vector3 position;
			internal bool down, held, up;
			internal readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		}
		static readonly List<FrameInput> pending = new List<FrameInput>();
		static FrameInput now = new FrameInput();
		static Vector3 mouse;

		// No touch screen here: a tap is a click of the mouse's first button at the point; a drag moves the held
		// pointer by the offset and holds it there for the frames given before it lets go.
		internal static void AddTap(Vector2 p, Vector2 offset, int frames) {
			pending.Add(new FrameInput { down = true, held = true, position = p });
			for (int i = 0; i < frames; i++) pending.Add(new FrameInput { held = true, position = p + offset });
			pending.Add(new FrameInput { up = true, position = p + offset });
		}
		internal static void AddKey(KeyCode k) {
			FrameInput down = new FrameInput(), up = new FrameInput();
			down.keysDown.Add(k);
			down.keysHeld.Add(k);
			up.keysUp.Add(k);
			pending.Add(down);
			pending.Add(up);
		}
		internal static void NextFrame() {
			now = pending.Count > 0 ? pending[0] : new FrameInput();
			if (pending.Count > 0) pending.RemoveAt(0);
			// The mouse position moves only when a queued frame holds or releases the button, and
			// otherwise keeps its last value, whereas Unity follows the real pointer every frame.
			if (now.held || now.up) mouse = now.position;
		}
		internal static void Clear() { pending.Clear(); now = new FrameInput(); mouse = Vector3.zero; }

		public static bool touchSupported => false;
		public static Vector3 mousePosition => mouse;
		/// <summary>
		/// Only button 0 is ever reported here, while Unity also reports the right (1) and middle
		/// (2) buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && now.held;
		public static bool GetMouseButtonDown(int button) => button == 0 && now.down;
		public static bool GetMouseButtonUp(int button) => button == 0 && now.up;
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
		public static bool GetKey(KeyCode key) => now.keysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => now.keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => now.keysUp.Contains(key);
		public static bool anyKey => now.keysHeld.Count > 0 || now.held;
		public static bool anyKeyDown => now.keysDown.Count > 0 || now.down;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft }

	public static class Screen {
		/// <summary>
		/// Fixed at 1280 by 720, where Unity reports the current screen or window size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional
	}

	public static class Application {
		public static bool isPlaying => true;
		public static int targetFrameRate = -1;
		/// <summary>
		/// Always English here, while Unity reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		/// <summary>
		/// Taken from GAME_DATA, or a "data" folder under the current directory, while Unity uses a
		/// per-platform user folder.
		/// </summary>
		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA");
				return Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
			}
		}
		/// <summary>
		/// Only logs the address, while Unity opens it in the default browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		/// <summary>
		/// Saves prefs and logs, but the process keeps running, while Unity's Quit ends the player.
		/// </summary>
		public static void Quit() {
			PlayerPrefs.Save();
			Debug.Log("Application.Quit");
		}
	}

	public static class SystemInfo {
		public static string deviceModel => "PC";
	}

	public static class QualitySettings {
		public static bool realtimeReflectionProbes = true;
	}

	public static class Resources {
		// No art here: every asset asked for exists, blank.
		public static Object Load(string path, Type systemTypeInstance) => Runtime.Asset(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
	}

	// Kept as "i:" or "s:"-prefixed strings in one JSON file under Application.persistentDataPath.
	public static class PlayerPrefs {
		static Dictionary<string, string> prefs;
		static string file;

		static Dictionary<string, string> Prefs {
			get {
				if (prefs != null) return prefs;
				file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				AppDomain.CurrentDomain.ProcessExit -= AtExit;
				AppDomain.CurrentDomain.ProcessExit += AtExit;
				return prefs;
			}
		}
		static void AtExit(object sender, EventArgs e) => Save();
		internal static void Reload() { Save(); prefs = null; }

		public static void Save() {
			if (prefs == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}
		static string Get(string key, char kind) => Prefs.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(2) : null;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void SetInt(string key, int value) => Prefs[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => Prefs[key] = "s:" + value;
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
	}
}
