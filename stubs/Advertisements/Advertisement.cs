// Stand-in for Unity Ads, legacy zone API (UnityEngine.Advertisements): always ready; Show plays nothing and
// answers Finished on the next frame.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public enum DebugLevel { ERROR = 1 }

		public static DebugLevel debugLevel { get; set; }
		public static bool isSupported => true;
		public static bool isInitialized => true;
		// the player object is gone (fake null) if the engine was reset before the answer came
		public static bool isShowing => showingOn != null;
		static Player showingOn;

		public static bool IsReady(string zoneId = null)
		{
			return true;
		}

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Debug.Log("Advertisement: showing " + (zoneId ?? "default zone"));
			showingOn = Player.Next(() =>
			{
				showingOn = null;
				if(options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
			});
		}

		// Hidden object whose coroutine gives the ad's answer a frame later.
		class Player : MonoBehaviour
		{
			static Player player;

			internal static Player Next(Action done)
			{
				if(player == null)
				{
					var go = new GameObject("AdvertisementStandIn");
					DontDestroyOnLoad(go);
					player = go.AddComponent<Player>();
				}
				player.StartCoroutine(Wait(done));
				return player;
			}

			static IEnumerator Wait(Action done)
			{
				yield return null;
				done();
			}
		}
	}
}
