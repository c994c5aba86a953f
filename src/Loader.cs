using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
	internal static Loader instance;
	internal static string nextScene = "MainMenu";
	internal static string serverUrl = "https://www.game-site.example/";
	internal static bool debugMode;

	void Awake()
	{
		// Kept over the scene change so the map can hide its load text; a newer Loader replaces it.
		if (instance != null)
		{
			Destroy(instance.gameObject);
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		SceneManager.LoadScene(nextScene);
	}

	internal void HideLoadText()
	{
		gameObject.SetActive(false);
	}

	internal static void DebugLog(string text)
	{
		if (debugMode)
		{
			Debug.Log(text);
		}
	}
}
