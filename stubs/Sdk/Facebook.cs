// Stands in for the Facebook Unity SDK (FB, FBResult, Facebook.HttpMethod): signs in the one local user and answers the Graph queries the game makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Facebook
{
	public enum HttpMethod { GET }
}

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	static int _lastRequestId;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get { return IsLoggedIn ? LocalPlayer.Name : ""; } }
	public static string AccessToken { get { return IsLoggedIn ? "facebook:" + LocalPlayer.Name : ""; } }

	public static void Init(Action onInitComplete)
	{
		onInitComplete();
	}

	public static void Login(string scope, Action<FBResult> callback)
	{
		IsLoggedIn = true;
		callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId }, { "access_token", AccessToken } }), null));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}

	// "me?fields=a,b.modifier(..)": the local user has an id and a name; its friends to invite are LocalPlayer.Friends.
	public static void API(string query, Facebook.HttpMethod method, Action<FBResult> answer)
	{
		Action<FBResult> callback = result => new UnityEngine.GameObject("FBGraphRequest").AddComponent<RequestDialog>().Answer = () => answer(result);
		if (!IsLoggedIn)
		{
			callback(new FBResult(null, "not logged in"));
			return;
		}
		string[] parts = query.Split('?');
		if (parts[0] != "me" || parts.Length < 2 || !parts[1].StartsWith("fields="))
		{
			callback(new FBResult(null, "unsupported query: " + query));
			return;
		}
		var reply = new Dictionary<string, object>();
		foreach (string field in parts[1].Substring("fields=".Length).Split(','))
		{
			string name = field.Split('.')[0];
			if (name == "id" || name == "name") reply[name] = LocalPlayer.Name;
			else if (name == "invitable_friends") reply[name] = new Dictionary<string, object> { { "data", LocalPlayer.Friends.Select(Friend).ToArray() } };
			else
			{
				callback(new FBResult(null, "unknown field: " + name));
				return;
			}
		}
		callback(new FBResult(JsonSerializer.Serialize(reply), null));
	}

	// A friend to invite: its id is its name; its picture is a file in the data folder (blank when there is none).
	static Dictionary<string, object> Friend(string name) => new Dictionary<string, object> { { "id", name }, { "name", name },
		{ "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", new Uri(Path.Combine(UnityEngine.Application.persistentDataPath, "facebook", name + ".jpg")).AbsoluteUri } } } } } };

	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, Action<FBResult> callback)
	{
		if (!IsLoggedIn)
		{
			callback(new FBResult(null, "not logged in"));
			return;
		}
		_lastRequestId++;
		var reply = new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "request", _lastRequestId.ToString() }, { "to", to ?? new string[0] } }), null);
		new UnityEngine.GameObject("FBRequestDialog").AddComponent<RequestDialog>().Answer = () => callback(reply);
	}

	// The SDK's request dialog and Graph request: the request is sent, and its callback heard, on a later frame than the call.
	sealed class RequestDialog : UnityEngine.MonoBehaviour
	{
		internal Action Answer;

		void Update()
		{
			Destroy(gameObject);
			Answer();
		}
	}
}
