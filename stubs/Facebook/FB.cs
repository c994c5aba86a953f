// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Init works; login, the Graph API, app requests and
// shares answer from FB.StandIn's state (a signed-in user and friends), which is empty until a test or the host sets it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }

	class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();

		internal static Result Cancel()
		{
			var r = new Result();
			r.ResultDictionary["cancelled"] = true;
			return r;
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => IsInitialized && StandIn.user != null;

		/// <summary>
		/// onInitComplete runs before Init returns and onHideUnity is ignored in this stub; the SDK
		/// initializes asynchronously and calls onHideUnity when its dialogs cover the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if(onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		// Whoever StandIn signed in accepts the dialog; with nobody signed in it is closed, as a user who does not log in.
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Result r;
			if(IsLoggedIn)
			{
				if(permissions != null) StandIn.granted.UnionWith(permissions);
				r = new Result();
				r.ResultDictionary["user_id"] = StandIn.userId;
				r.ResultDictionary["permissions"] = string.Join(",", StandIn.granted);
			}
			else
			{
				r = Result.Cancel();
			}
			if(callback != null) callback(r);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// Without recipients the friend selector opens; the stand-in's user picks every friend.
			var ids = (to ?? StandIn.friends.Select(StandIn.FriendId)).Take(maxRecipients ?? int.MaxValue).ToList();
			Result r;
			if(!IsLoggedIn || ids.Count == 0)
			{
				r = Result.Cancel();
			}
			else
			{
				r = new Result();
				r.ResultDictionary["request"] = (200000000000000L + StandIn.Requests.Count + 1).ToString();
				r.ResultDictionary["to"] = ids.Cast<object>().ToList();
				StandIn.Requests.Add(new Dictionary<string, object>(r.ResultDictionary) { { "message", message } });
			}
			if(callback != null) callback(r);
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Result r;
			if(IsLoggedIn)
			{
				r = new Result();
				r.ResultDictionary["postId"] = StandIn.Post("share", new Dictionary<string, string> { { "link", contentURL == null ? "" : contentURL.ToString() }, { "title", contentTitle }, { "description", contentDescription } });
			}
			else
			{
				r = Result.Cancel();
			}
			if(callback != null) callback(r);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var r = new Result();
			string path = query.Split('?')[0];
			if(!IsLoggedIn)
			{
				r.Error = "An active access token must be used to query information about the current user.";
			}
			else if(method == HttpMethod.POST)
			{
				if(StandIn.granted.Contains("publish_actions")) r.ResultDictionary["id"] = StandIn.Post(path, formData);
				else r.Error = "(#200) Requires extended permission: publish_actions";
			}
			else if(path == "/me/invitable_friends")
			{
				// the query may end in ?excluded_ids=['id','id',...]
				r.ResultDictionary["data"] = StandIn.friends.Where(f => !query.Contains("'" + StandIn.FriendId(f) + "'"))
					.Select(f => (object)new Dictionary<string, object> { { "id", StandIn.FriendId(f) }, { "name", f } }).ToList();
			}
			else if(path == "/me/permissions")
			{
				r.ResultDictionary["data"] = StandIn.granted.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList();
			}
			else if(path == "/me/apprequests")
			{
				// Requests the user received: the stand-in's friends send none.
				r.ResultDictionary["data"] = new List<object>();
			}
			else
			{
				// Any path other than the three handled above gets this error in this stub, while
				// the Graph API serves many more.
				r.Error = "Unsupported " + method.ToString().ToLower() + " request.";
			}
			// The callback runs before API returns here; the SDK calls it only after the network
			// request has completed.
			if(callback != null) callback(r);
		}

		// The stand-in's own state; tests and the host's `fb login NAME` / `fb friend NAME` set it.
		public static class StandIn
		{
			internal static string user;
			internal static readonly List<string> friends = new List<string>();
			internal static readonly HashSet<string> granted = new HashSet<string>();
			internal const string userId = "100000000000000";
			public static readonly List<Dictionary<string, string>> Posts = new List<Dictionary<string, string>>();
			public static readonly List<Dictionary<string, object>> Requests = new List<Dictionary<string, object>>();

			// A user who already signed in to the game once and granted its read permissions.
			public static void LogIn(string name)
			{
				user = name;
				granted.Clear();
				granted.UnionWith(new[] { "public_profile", "user_friends" });
			}

			public static void AddFriend(string name)
			{
				if(!friends.Contains(name)) friends.Add(name);
			}

			public static void Reset()
			{
				user = null;
				friends.Clear();
				granted.Clear();
				Posts.Clear();
				Requests.Clear();
				IsInitialized = false;
			}

			internal static string FriendId(string name)
			{
				return (100000000000001L + friends.IndexOf(name)).ToString();
			}

			internal static string Post(string path, IDictionary<string, string> formData)
			{
				var p = formData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(formData);
				p["path"] = path;
				Posts.Add(p);
				return userId + "_" + Posts.Count;
			}
		}
	}
}
