// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): each event is recorded in GameAnalytics.Events and logged.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType { Source = 1, Sink = 2 }
	public enum GAProgressionStatus { Start = 1, Complete = 2, Fail = 3 }

	public static class GameAnalytics
	{
		public static readonly List<string> Events = new List<string>();

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Add("Design", eventName, eventValue);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Add("Resource", flowType, currency, amount, itemType, itemId);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			Add("Progression", progressionStatus, progression01, progression02);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			Add("Progression", progressionStatus, progression01, progression02, progression03, score);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Add("Business", currency, amount, itemType, itemId, cartType);
		}

		static void Add(params object[] fields)
		{
			// The fields are only joined and logged here; the SDK validates events and queues them
			// to be sent to its servers.
			string e = string.Join(" ", fields);
			Events.Add(e);
			Debug.Log("GameAnalytics " + e);
		}
	}
}
