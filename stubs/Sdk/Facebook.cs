// Stand-in for the Facebook SDK for Unity and its sign-in and graph service (not the SDK itself):
// the members the game calls, answered for a local player from data kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public delegate void InitDelegate();

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IShareResult : IResult { }

	public interface IAppRequestResult : IResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	class Result : IGraphResult, ILoginResult, IShareResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; } = "{}";
		public bool Cancelled { get; set; }
		public Texture2D Texture { get; set; }
		public IDictionary<string, object> ResultDictionary { get { return MiniJSON.Json.Deserialize(RawResult) as Dictionary<string, object>; } }
	}

	/// <summary>The service behind the stand-in: the local player, friends and posted scores.</summary>
	/// <remarks>What the real service keeps between starts (the player's posted score, the friends who
	/// play with their scores, the invitable friends) is kept in facebook.json in the data folder, read
	/// at the first request and written when a score is posted. FACEBOOK_OFFLINE=1 makes shares, app
	/// requests and score posts fail.</remarks>
	public static class FacebookService
	{
		public const string PlayerId = "1";
		public const string PlayerName = "Player";
		public static bool loginFails;
		public static bool requestsFail = Environment.GetEnvironmentVariable("FACEBOOK_OFFLINE") == "1";

		public class Friend { public string id, name; public int score; }
		class Store { public int? playerScore; public List<Friend> friends = new(); public List<Friend> invitableFriends = new(); }
		static Store store;
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "facebook.json"); } }

		static Store Stored
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
				return store;
			}
		}

		public static List<Friend> friends { get { return Stored.friends; } }
		public static List<Friend> invitableFriends { get { return Stored.invitableFriends; } }
		public static int? playerScore
		{
			get { return Stored.playerScore; }
			set { Stored.playerScore = value; File.WriteAllText(FilePath, JsonSerializer.Serialize(Stored, options)); }
		}

		internal static string Data(IEnumerable<object> items)
		{
			return JsonSerializer.Serialize(new Dictionary<string, object> { { "data", items.ToList() } });
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>
		/// Initialization here is immediate and the appId is ignored: IsInitialized is set and
		/// onInitComplete runs before Init returns, where the SDK initializes asynchronously.
		/// </summary>
		public static void Init(string appId, InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		/// <summary>
		/// No login dialog appears here, and both read and publish logins take this path. Unless
		/// loginFails is set, every asked permission is granted and added to any held before.
		/// </summary>
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Console.WriteLine("[facebook] log in: " + string.Join(",", permissions));
			if (FacebookService.loginFails)
			{
				callback(new Result { Error = "login failed" });
				return;
			}
			var granted = AccessToken.CurrentAccessToken?.Permissions ?? new string[0];
			AccessToken.CurrentAccessToken = new AccessToken { UserId = FacebookService.PlayerId, Permissions = granted.Union(permissions).ToList() };
			callback(new Result());
		}

		public static void LogOut()
		{
			Console.WriteLine("[facebook] log out");
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Console.WriteLine("[facebook] " + method + " " + query + (formData == null ? "" : " " + string.Join(",", formData.Select(p => p.Key + "=" + p.Value))));
			var result = new Result();
			// The SDK sends these requests to the Graph API and calls back later. Here the
			// callback runs before API returns, with answers built from FacebookService's data,
			// and a query matching none of the paths below gets an error.
			if (!IsLoggedIn || (FacebookService.requestsFail && method != HttpMethod.GET)) result.Error = "request failed";
			else if (query.Contains("/picture")) result.Texture = new Texture2D(128, 128);
			else if (method == HttpMethod.DELETE) result.RawResult = "{\"success\":true}";
			else if (method == HttpMethod.POST && query.StartsWith("/me/scores"))
			{
				FacebookService.playerScore = int.Parse(formData["score"]);
				result.RawResult = "{\"success\":true}";
			}
			else if (query.Contains("/scores"))
			{
				var scores = FacebookService.friends.Select(f => (f.id, f.name, f.score)).ToList();
				if (FacebookService.playerScore.HasValue) scores.Add((FacebookService.PlayerId, FacebookService.PlayerName, FacebookService.playerScore.Value));
				result.RawResult = FacebookService.Data(scores.OrderByDescending(s => s.Item3)
					.Select(s => new Dictionary<string, object> { { "score", s.Item3 }, { "user", new Dictionary<string, object> { { "id", s.Item1 }, { "name", s.Item2 } } } }));
			}
			else if (query.StartsWith("/me/friends"))
				result.RawResult = FacebookService.Data(FacebookService.friends.Select(f => new Dictionary<string, object> { { "id", f.id }, { "name", f.name } }));
			else if (query.StartsWith("/me/invitable_friends"))
				result.RawResult = FacebookService.Data(FacebookService.invitableFriends.Select(f => new Dictionary<string, object> { { "id", f.id }, { "first_name", f.name } }));
			else if (query.StartsWith("/me/apprequests"))
				result.RawResult = FacebookService.Data(new object[0]);
			else result.Error = "unknown request";
			callback(result);
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Console.WriteLine("[facebook] share: " + contentTitle + " | " + contentDescription + " | " + contentURL + " | " + photoURL);
			// No share dialog appears here, and the same holds for AppRequest: the call succeeds
			// unless requestsFail is set.
			callback(new Result { Error = FacebookService.requestsFail ? "share failed" : null });
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			Console.WriteLine("[facebook] app request: " + title + " | " + message + " | to " + (to == null ? "(chosen)" : string.Join(",", to)) + " | " + (filters == null ? "" : string.Join(",", filters)));
			callback(new Result { Error = FacebookService.requestsFail ? "request failed" : null });
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>Objects become dictionaries, arrays lists, numbers long or double.</summary>
		public static object Deserialize(string json)
		{
			// Null input throws here, where MiniJSON's Deserialize returns null.
			using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
