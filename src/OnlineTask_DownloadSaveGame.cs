using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads the player's save game stored on the server, with the token the next upload must
/// present. A save game that belongs to another player than the local one (their ids differ) is
/// an id conflict: the task then waits, as CurrentTask, until ResolveIdConflict is called, and
/// finishes with MergeMode Overwrite so the downloaded progress replaces the local one. Without a
/// conflict it finishes with MergeMode Normal, to merge the local changes into the download.
/// </summary>
public class OnlineTask_DownloadSaveGame : OnlineTask
{
	public const string SaveTokenHeader = "x-game-save-token";

	private SaveGame m_saveGame;
	private SaveGameMergeMode m_mergeMode = SaveGameMergeMode.Normal;
	private string m_token;
	private bool m_hasIdConflict;

	public OnlineTask_DownloadSaveGame()
	{
	}

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.DownloadSaveGame; } }
	public override string Url { get { return "/savegame/load"; } }

	/// <summary>
	/// The downloaded save game; empty when the server holds none yet.
	/// </summary>
	public SaveGame SaveGame { get { return m_saveGame; } }
	public SaveGameMergeMode MergeMode { get { return m_mergeMode; } }
	public string Token { get { return m_token; } }
	public bool HasIdConflict { get { return m_hasIdConflict; } }

	/// <summary>
	/// Settles an id conflict in favour of the downloaded save game.
	/// </summary>
	public void ResolveIdConflict()
	{
		if (!m_hasIdConflict)
			return;

		m_hasIdConflict = false;
		m_mergeMode = SaveGameMergeMode.Overwrite;
		Finish();
	}

	protected override void DoHandleRequestSuccess()
	{
		byte[] bytes = ResultObj as byte[];
		if (bytes == null || ResponseHeaders == null || !ResponseHeaders.ContainsKey(SaveTokenHeader))
		{
			Abort(OnlineClient.Result.UnexpectedResponse);
			return;
		}

		m_token = ResponseHeaders[SaveTokenHeader];
		m_saveGame = new SaveGame();

		if (bytes.Length > 0 && !LoadSaveGame(bytes))
		{
			Abort(OnlineClient.Result.UnexpectedResponse);
			return;
		}

		SaveGame localSaveGame = SaveGameManager.CurrentSaveGame;
		if (!string.IsNullOrEmpty(m_saveGame.Id) && localSaveGame != null && !string.IsNullOrEmpty(localSaveGame.Id) && m_saveGame.Id != localSaveGame.Id)
		{
			// Waits for ResolveIdConflict.
			m_hasIdConflict = true;
			return;
		}

		m_mergeMode = SaveGameMergeMode.Normal;
		Finish();
	}

	/// <summary>
	/// The bytes are a save game file as SaveGame.Save writes it.
	/// </summary>
	private bool LoadSaveGame(byte[] bytes)
	{
		string path = Path.Combine(Application.persistentDataPath, "download.savegame");
		try
		{
			File.WriteAllBytes(path, bytes);
			return m_saveGame.Load(path);
		}
		catch (Exception)
		{
			return false;
		}
		finally
		{
			File.Delete(path);
		}
	}

	public override string ToString()
	{
		return base.ToString() + string.Format(" - {0}, {1}", m_mergeMode, m_hasIdConflict ? "id conflict" : "no conflict");
	}
}
