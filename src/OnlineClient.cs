using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Posts requests to the game's server and hands back the answer: JSON bodies as Hashtable /
/// ArrayList, other bodies as byte[], response headers with lower-case names. The server address
/// is the serverAddress setting, or the ServerAddressKey PlayerPrefs key when that is set. Answers
/// the server marks cacheable ("cache-control: max-age=N") are kept by URL for N seconds.
/// </summary>
public class OnlineClient : Singleton<OnlineClient>
{
	/// <summary>
	/// Outcome of a request or task. OK is the one success value.
	/// </summary>
	public enum Result
	{
		OK,
		InProgress,
		Aborted,
		ConnectionFailed,
		ServerError,
		UnexpectedResponse,
		NotLoggedIn,
		DataConflict,
		GameUpdateRequiredForScores,
		LeaderboardClosed,
		LeaderboardNotFound,
	}

	public delegate void RequestFinishedDelegate(Result result, object resultObj, Dictionary<string, string> responseHeaders);

	/// <summary>
	/// PlayerPrefs key that, when set, replaces the serverAddress setting.
	/// </summary>
	public const string ServerAddressKey = "online_server_address";
	public const string SessionHeader = "x-game-session";
	public const string VersionHeader = "x-game-version";

	[Header("Server")]
	public string serverAddress = string.Empty;
	public float requestTimeout = 30f;

	/// <summary>
	/// Session token from the last login, sent with every request once set.
	/// </summary>
	public string SessionToken { get; set; }

	private class CacheEntry
	{
		public object resultObj;
		public Dictionary<string, string> responseHeaders;
		public float expiryTime;
	}

	private Dictionary<string, CacheEntry> m_cache = new Dictionary<string, CacheEntry>();

	/// <summary>
	/// The server's error codes ("error" in an error answer's body).
	/// </summary>
	private static readonly Dictionary<string, Result> s_errorCodes = new Dictionary<string, Result>()
	{
		{ "not_logged_in", Result.NotLoggedIn },
		{ "data_conflict", Result.DataConflict },
		{ "game_update_required_for_scores", Result.GameUpdateRequiredForScores },
		{ "leaderboard_closed", Result.LeaderboardClosed },
		{ "leaderboard_not_found", Result.LeaderboardNotFound },
	};

	//--------------------------------------------------------------------------------
	// Public
	//--------------------------------------------------------------------------------

	public string ServerAddress
	{
		get
		{
			string address = PlayerPrefs.GetString(ServerAddressKey);
			return !string.IsNullOrEmpty(address) ? address : serverAddress;
		}
	}

	/// <summary>
	/// Localisation term describing a result to the player.
	/// </summary>
	public static string GetDisplayErrorMessage(Result result)
	{
		switch (result)
		{
			case Result.OK:								return "ONLINE_ERROR_NONE";
			case Result.InProgress:						return "ONLINE_ERROR_IN_PROGRESS";
			case Result.Aborted:						return "ONLINE_ERROR_ABORTED";
			case Result.ConnectionFailed:				return "ONLINE_ERROR_CONNECTION_FAILED";
			case Result.ServerError:					return "ONLINE_ERROR_SERVER";
			case Result.NotLoggedIn:					return "ONLINE_ERROR_NOT_LOGGED_IN";
			case Result.DataConflict:					return "ONLINE_ERROR_DATA_CONFLICT";
			case Result.GameUpdateRequiredForScores:	return "ONLINE_ERROR_GAME_UPDATE_REQUIRED";
			case Result.LeaderboardClosed:				return "ONLINE_ERROR_LEADERBOARD_CLOSED";
			case Result.LeaderboardNotFound:			return "ONLINE_ERROR_LEADERBOARD_NOT_FOUND";
			default:									return "ONLINE_ERROR_UNEXPECTED_RESPONSE";
		}
	}

	/// <summary>
	/// Forgets the cached answer for url, or with matchPrefix for every URL starting with it.
	/// </summary>
	public void ClearCacheUrl(string url, bool matchPrefix)
	{
		if (!matchPrefix)
		{
			m_cache.Remove(url);
			return;
		}

		List<string> urls = new List<string>(m_cache.Keys);
		foreach (string cachedUrl in urls)
		{
			if (cachedUrl.StartsWith(url, StringComparison.Ordinal))
				m_cache.Remove(cachedUrl);
		}
	}

	/// <summary>
	/// Posts postData as a JSON object (an empty one when null).
	/// </summary>
	public void Post(string url, Hashtable postData, RequestFinishedDelegate callback)
	{
		byte[] body = Encoding.UTF8.GetBytes(ToJson(postData ?? new Hashtable()));
		StartCoroutine(ProcessRequest(url, body, "application/json", callback));
	}

	/// <summary>
	/// Posts raw bytes. A url starting with http:// or https:// is posted to as is, any other is a
	/// path on the server. The callback always comes on a later frame, even for a cached answer.
	/// </summary>
	public void Post(string url, byte[] body, RequestFinishedDelegate callback)
	{
		StartCoroutine(ProcessRequest(url, body ?? new byte[0], "application/octet-stream", callback));
	}

	//--------------------------------------------------------------------------------
	// Requests
	//--------------------------------------------------------------------------------

	private IEnumerator ProcessRequest(string url, byte[] body, string contentType, RequestFinishedDelegate callback)
	{
		CacheEntry cacheEntry;
		if (m_cache.TryGetValue(url, out cacheEntry))
		{
			if (Time.realtimeSinceStartup < cacheEntry.expiryTime)
			{
				yield return null;
				callback(Result.OK, cacheEntry.resultObj, cacheEntry.responseHeaders);
				yield break;
			}
			m_cache.Remove(url);
		}

		bool isAbsolute = url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal);
		string address = ServerAddress;
		if (!isAbsolute && string.IsNullOrEmpty(address))
		{
			// No server to talk to: the game plays offline.
			yield return null;
			callback(Result.ConnectionFailed, null, null);
			yield break;
		}

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = contentType;
		headers[VersionHeader] = AppInfo.Version;
		if (!string.IsNullOrEmpty(SessionToken))
			headers[SessionHeader] = SessionToken;

		WWW www = new WWW(isAbsolute ? url : address.TrimEnd('/') + url, body, headers);
		float startTime = Time.realtimeSinceStartup;
		while (!www.isDone)
		{
			if (Time.realtimeSinceStartup - startTime > requestTimeout)
			{
				www.Dispose();
				callback(Result.ConnectionFailed, null, null);
				yield break;
			}
			yield return null;
		}

		Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
		if (www.responseHeaders != null)
		{
			foreach (KeyValuePair<string, string> pair in www.responseHeaders)
				responseHeaders[pair.Key.ToLowerInvariant()] = pair.Value;
		}

		int status = GetStatusCode(www.error, responseHeaders);
		if (status == 0)
		{
			callback(Result.ConnectionFailed, null, responseHeaders);
			yield break;
		}

		object resultObj;
		string responseContentType;
		responseHeaders.TryGetValue("content-type", out responseContentType);
		if (responseContentType != null ? responseContentType.Contains("json") : LooksLikeJson(www.text))
		{
			try
			{
				resultObj = FromJson(www.text);
			}
			catch (Exception)
			{
				callback(Result.UnexpectedResponse, null, responseHeaders);
				yield break;
			}
		}
		else
		{
			resultObj = www.bytes;
		}

		Result result = (status >= 200 && status < 300) ? Result.OK : GetErrorResult(status, resultObj);

		if (result == Result.OK)
		{
			float maxAge = GetMaxAge(responseHeaders);
			if (maxAge > 0f)
				m_cache[url] = new CacheEntry() { resultObj = resultObj, responseHeaders = responseHeaders, expiryTime = Time.realtimeSinceStartup + maxAge };
		}

		callback(result, resultObj, responseHeaders);
	}

	/// <summary>
	/// Status from the "status" header line ("HTTP/1.1 409 Conflict"), else from an error that
	/// starts with the code ("409 Conflict"); 200 without an error. 0 when no answer came.
	/// </summary>
	private static int GetStatusCode(string error, Dictionary<string, string> responseHeaders)
	{
		int status;
		string statusLine;
		if (responseHeaders.TryGetValue("status", out statusLine))
		{
			string[] parts = statusLine.Split(' ');
			if (parts.Length > 1 && int.TryParse(parts[1], out status))
				return status;
		}

		if (string.IsNullOrEmpty(error))
			return 200;

		string code = error.Split(' ')[0];
		return int.TryParse(code, out status) ? status : 0;
	}

	/// <summary>
	/// For answers that do not say their content type.
	/// </summary>
	private static bool LooksLikeJson(string text)
	{
		string trimmed = text != null ? text.TrimStart() : string.Empty;
		return trimmed.StartsWith("{", StringComparison.Ordinal) || trimmed.StartsWith("[", StringComparison.Ordinal);
	}

	private static Result GetErrorResult(int status, object resultObj)
	{
		Hashtable hashtable = resultObj as Hashtable;
		if (hashtable != null)
		{
			Result result;
			if (s_errorCodes.TryGetValue(HashtableUtils.GetString(hashtable, "error", string.Empty), out result))
				return result;
		}

		if (status == 401)
			return Result.NotLoggedIn;
		if (status == 409)
			return Result.DataConflict;
		if (status >= 500)
			return Result.ServerError;
		return Result.UnexpectedResponse;
	}

	private static float GetMaxAge(Dictionary<string, string> responseHeaders)
	{
		string cacheControl;
		if (!responseHeaders.TryGetValue("cache-control", out cacheControl))
			return 0f;

		foreach (string directive in cacheControl.Split(','))
		{
			string[] pair = directive.Trim().Split('=');
			float maxAge;
			if (pair.Length == 2 && pair[0] == "max-age" && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out maxAge))
				return maxAge;
		}
		return 0f;
	}

	//--------------------------------------------------------------------------------
	// JSON
	//--------------------------------------------------------------------------------

	/// <summary>
	/// JSON objects become Hashtable, arrays ArrayList, whole numbers int (long when too big),
	/// other numbers double.
	/// </summary>
	private static object FromJson(string json)
	{
		using (JsonDocument document = JsonDocument.Parse(json))
			return FromJsonElement(document.RootElement);
	}

	private static object FromJsonElement(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable hashtable = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					hashtable[property.Name] = FromJsonElement(property.Value);
				return hashtable;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(FromJsonElement(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				int intValue;
				long longValue;
				if (element.TryGetInt32(out intValue))
					return intValue;
				if (element.TryGetInt64(out longValue))
					return longValue;
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	private static string ToJson(object value)
	{
		StringBuilder builder = new StringBuilder();
		AppendJson(builder, value);
		return builder.ToString();
	}

	/// <summary>
	/// Enums are written as their integer value.
	/// </summary>
	private static void AppendJson(StringBuilder builder, object value)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is string)
		{
			builder.Append(JsonSerializer.Serialize((string)value));
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is Enum)
		{
			builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
		}
		else if (value is IDictionary)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
					builder.Append(',');
				first = false;
				builder.Append(JsonSerializer.Serialize(entry.Key.ToString()));
				builder.Append(':');
				AppendJson(builder, entry.Value);
			}
			builder.Append('}');
		}
		else if (value is IEnumerable)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first)
					builder.Append(',');
				first = false;
				AppendJson(builder, item);
			}
			builder.Append(']');
		}
		else if (value is IFormattable)
		{
			builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		}
		else
		{
			builder.Append(JsonSerializer.Serialize(value.ToString()));
		}
	}
}
