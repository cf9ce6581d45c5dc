using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// The match this device hosts on the match server, under a game code the other players join
/// with. Shutdown ends it, which disconnects every player still in it.
/// </summary>
public class NetServer : Singleton<NetServer>
{
	/// <summary>
	/// Address of the match server; the NetClient.ServerAddressKey PlayerPrefs key replaces it
	/// when set, so the host and its players use the same server.
	/// </summary>
	[Header("Server")]
	public string serverAddress = string.Empty;

	private string m_gameCode = string.Empty;
	private bool m_isRunning;

	/// <summary>
	/// True once the server has opened the hosted match, until Shutdown.
	/// </summary>
	public bool IsRunning { get { return m_isRunning; } }
	public string GameCode { get { return m_gameCode; } }

	public string ServerAddress
	{
		get
		{
			string address = PlayerPrefs.GetString(NetClient.ServerAddressKey);
			return !string.IsNullOrEmpty(address) ? address : serverAddress;
		}
	}

	/// <summary>
	/// Opens a new match under the game code, in place of any match hosted before.
	/// </summary>
	public void Host(string gameCode)
	{
		WWW shutdown = EndMatch();
		m_gameCode = gameCode;
		StartCoroutine(HostMatch(shutdown));
	}

	/// <summary>
	/// Ends the hosted match, if there is one.
	/// </summary>
	public void Shutdown()
	{
		EndMatch();
	}

	/// <summary>
	/// The request that ends the hosted match, or null when there is none.
	/// </summary>
	private WWW EndMatch()
	{
		StopAllCoroutines();
		WWW www = !string.IsNullOrEmpty(m_gameCode) ? Post("/match/shutdown") : null;
		m_gameCode = string.Empty;
		m_isRunning = false;
		return www;
	}

	/// <summary>
	/// The previous match is ended first, so its end cannot close a new one of the same code.
	/// </summary>
	private IEnumerator HostMatch(WWW shutdown)
	{
		if (shutdown != null)
		{
			yield return shutdown;
		}
		WWW www = Post("/match/host");
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			m_isRunning = true;
		}
		else
		{
			Debug.LogWarning("NetServer: could not host match " + m_gameCode + ": " + www.error);
			m_gameCode = string.Empty;
		}
	}

	private WWW Post(string path)
	{
		string address = ServerAddress;
		if (!address.Contains("://"))
		{
			address = "http://" + address;
		}
		JObject body = new JObject();
		body["gameCode"] = m_gameCode;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		return new WWW(address.TrimEnd('/') + path, Encoding.UTF8.GetBytes(body.ToString()), headers);
	}

}
