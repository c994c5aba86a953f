// The start: plays the part of the Unity player. It builds each scene the game loads, runs frames and
// reads the player's commands (tap NAME, wait SECONDS, key escape, show, fb login NAME, fb friend NAME, quit).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public static class Program
{
	public static void Main()
	{
		Boot();
		string line;
		while ((line = Console.ReadLine()) != null && Command(line)) { }
		PlayerPrefs.Save();
	}

	public static void Boot()
	{
		EngineHost.RegisterScene("Intro", Intro);
		EngineHost.RegisterScene("MainMenu", () => Menu());
		EngineHost.RegisterScene("MovieIntro", MovieIntro);
		EngineHost.RegisterScene("Loader", () => Root("Loader", typeof(Loader)));
		EngineHost.RegisterScene("MapMenu", () => Menu(typeof(MapManager), typeof(InviteFriends), typeof(ShopController), typeof(ConsumeManager), typeof(AchieveManager), typeof(GalleryManager), typeof(DailyRewardManager)));
		EngineHost.RegisterScene("Level", () => Menu(typeof(PreShowManager)));
		EngineHost.RegisterScene("LuckyDraw", () => Menu(typeof(LuckyDraw)));
		EngineHost.LoadScene("Intro");
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
		return go;
	}

	static void Intro()
	{
		GameObject cam = Root("Main Camera", typeof(Camera), typeof(CameraController));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 5, -20);
		new GameObject("AudioListener").AddComponent<AudioListener>().transform.SetParent(cam.transform);
		Root("LoadingScreen", typeof(MeshRenderer));
		Root("Intro", typeof(Intro));
		Root("DataManager", typeof(DataManager));
		Root("AudioManager", typeof(AudioManager));
		Root("ScoreManager", typeof(ScoreManager));
		Root("AdsManager", typeof(AdsManager), typeof(TappxManagerUnity));
		Root("SListener", typeof(SListener));
		Root("GuiCover", typeof(GuiCover));
	}

	static void MovieIntro()
	{
		Root("GameManager", typeof(GameManager));
		Root("Movie", typeof(Movie));
	}

	static void Menu(params Type[] managers)
	{
		Root("GameManager", typeof(GameManager));
		Root("PrefabManager", typeof(PrefabManager));
		GameObject gui = Root("GuiCamera", typeof(Camera));
		Camera camera = gui.GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 10;
		gui.transform.position = new Vector3(0, 0, -100);
		gui.AddComponent<GuiManager>();
		foreach (Type t in managers) Root(t.Name, t);
	}

	// The intro movie has no art here: it ends at once and hands on to the Loader, as the player does.
	class Movie : MonoBehaviour
	{
		void Start() { UnityEngine.SceneManagement.SceneManager.LoadScene("Loader"); }
	}

	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				EngineHost.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "key":
				EngineHost.Key(arg == "escape" ? KeyCode.Escape : Enum.Parse<KeyCode>(arg, true));
				EngineHost.Run(0.1f);
				break;
			case "tap":
				Tap(arg);
				break;
			case "show":
				Console.WriteLine(Show());
				break;
			case "fb":
				string[] fb = arg.Split(' ', 2);
				if (fb[0] == "login") FB.StandIn.LogIn(fb[1]);
				else if (fb[0] == "friend") FB.StandIn.AddFriend(fb[1]);
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		return true;
	}

	static Collider Button(string name) => EngineHost.AllObjects
		.Where(o => o.name == name && o.activeInHierarchy && o.GetComponent<Collider>() != null && o.GetComponent<Collider>().enabled)
		.Select(o => o.GetComponent<Collider>())
		.OrderByDescending(c => GuiManager.instance != null && c.gameObject.layer == GuiManager.instance.buttonLayer)
		.FirstOrDefault();

	public static bool Tap(string name)
	{
		Collider button = Button(name);
		if (button == null || GuiManager.instance == null)
		{
			Console.WriteLine("no button " + name);
			return false;
		}
		EngineHost.Tap(GuiManager.instance.touchCamera.WorldToScreenPoint(button.bounds.center));
		EngineHost.Run(0.2f);
		return true;
	}

	public static string Show()
	{
		StringWriter s = new StringWriter();
		s.WriteLine("scene " + EngineHost.CurrentScene);
		int layer = GuiManager.instance != null ? GuiManager.instance.buttonLayer : -1;
		foreach (GameObject o in EngineHost.AllObjects.Where(o => o.activeInHierarchy && o.layer == layer && o.GetComponent<Collider>() != null))
			s.WriteLine("button " + o.name);
		foreach (GameObject o in EngineHost.AllObjects.Where(o => o.activeInHierarchy && o.GetComponent<TextMesh>() != null && !string.IsNullOrEmpty(o.GetComponent<TextMesh>().text)))
			s.WriteLine("text " + o.name + ": " + o.GetComponent<TextMesh>().text.Replace("\n", " "));
		return s.ToString();
	}
}
