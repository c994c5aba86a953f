// Stand-in for Unity (UnityEngine.Social, UnityEngine.SocialPlatforms): the local user signs in; scores and progress stay in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement {
		string id { get; }
		bool completed { get; }
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// Unity's local platform.
	public class Local : ISocialPlatform {
		sealed class User : ILocalUser {
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				callback?.Invoke(true);
			}
		}

		sealed class Achievement : IAchievement {
			public string id { get; set; }
			public double percentCompleted;
			public bool completed => percentCompleted >= 100;
		}

		readonly User user = new User();
		readonly List<(string board, long score)> scores = new List<(string, long)>();
		readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		internal static void Clear() => Social.Active = new Local();

		public ILocalUser localUser => user;
		public void ReportScore(long score, string board, Action<bool> callback) {
			scores.Add((board, score));
			Debug.Log("Social: score " + score + " reported to " + board);
			callback?.Invoke(true);
		}
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			if (!achievements.TryGetValue(achievementID, out Achievement a)) achievements[achievementID] = a = new Achievement { id = achievementID };
			a.percentCompleted = Math.Max(a.percentCompleted, progress);
			Debug.Log("Social: achievement " + achievementID + " at " + progress + "%");
			callback?.Invoke(true);
		}
		public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(achievements.Values.ToArray<IAchievement>());
		public void ShowAchievementsUI() => Debug.Log("Social: the achievements window would open");
		public void ShowLeaderboardUI() => Debug.Log("Social: the leaderboard window would open");
	}
}
