using System;
using System.Collections;

/// <summary>
/// Links a signed-in platform account to the current player. When the account already belongs
/// to another player the server answers with a conflict: the task then waits, as CurrentTask,
/// for ResolveConflict. CurrentPlayer moves the account over to the current player, OtherPlayer
/// switches the device to the account's player, Abort leaves the account unlinked. A resolution
/// the server fails to carry out restarts the task, which meets the conflict again.
/// </summary>
public class OnlineTask_LinkAccount : OnlineTask
{
	public enum ConflictResolution
	{
		Unresolved,
		Abort,
		CurrentPlayer,
		OtherPlayer,
	}

	private OnlineAccount m_account;
	private bool m_hasConflict;
	private OnlinePlayer m_currentConflictPlayer;
	private OnlinePlayer m_otherConflictPlayer;
	private ConflictResolution m_conflictResolution = ConflictResolution.Unresolved;

	public OnlineTask_LinkAccount(OnlineAccount account)
	{
		m_account = account;
	}

	public override OnlineTaskPriority Priority { get { return OnlineTaskPriority.LinkAccount; } }
	public override string Url { get { return "/players/link"; } }

	public OnlineAccount Account { get { return m_account; } }
	public bool HasConflict { get { return m_hasConflict; } }
	public OnlinePlayer CurrentConflictPlayer { get { return m_currentConflictPlayer; } }
	public OnlinePlayer OtherConflictPlayer { get { return m_otherConflictPlayer; } }
	public ConflictResolution CurrentConflictResolution { get { return m_conflictResolution; } }

	/// <summary>
	/// Settles a conflict; calls while there is none are ignored.
	/// </summary>
	public void ResolveConflict(ConflictResolution resolution)
	{
		if (!m_hasConflict || resolution == ConflictResolution.Unresolved)
			return;

		m_hasConflict = false;
		m_conflictResolution = resolution;

		if (resolution == ConflictResolution.Abort)
			Abort(OnlineClient.Result.Aborted);
		else
			Process();
	}

	protected override Hashtable GetPostData()
	{
		Hashtable postData = new Hashtable();
		postData["acc_type"] = m_account.accountType;
		postData["acc_id"] = m_account.AccountId;
		postData["acc_name"] = m_account.AccountName;

		switch (m_conflictResolution)
		{
			case ConflictResolution.CurrentPlayer: postData["resolution"] = "current"; break;
			case ConflictResolution.OtherPlayer:   postData["resolution"] = "other"; break;
		}

		return postData;
	}

	/// <summary>
	/// The answer holds the player the account now belongs to, and for OtherPlayer the session of
	/// that player.
	/// </summary>
	protected override void DoHandleRequestSuccess()
	{
		try
		{
			Hashtable retHashtable = (Hashtable)ResultObj;
			OnlinePlayer player = new OnlinePlayer(HashtableUtils.GetHashtable(retHashtable, "player"));

			if (m_conflictResolution == ConflictResolution.OtherPlayer)
				OnlineManager.Instance.ChangePlayer(player, HashtableUtils.GetString(retHashtable, "session", string.Empty));
			else
				OnlineManager.Instance.SetPlayer(player);

			Finish();
		}
		catch (Exception)
		{
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	protected override void DoHandleRequestError()
	{
		if (m_conflictResolution != ConflictResolution.Unresolved)
		{
			// The resolution did not go through: start over, which meets the conflict again.
			OnlineManager.Instance.HandleRequestError(this);
			m_conflictResolution = ConflictResolution.Unresolved;
			Restart();
			return;
		}

		if (LastResult != OnlineClient.Result.DataConflict)
		{
			base.DoHandleRequestError();
			return;
		}

		try
		{
			Hashtable retHashtable = (Hashtable)ResultObj;
			m_currentConflictPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(retHashtable, "player"));
			m_otherConflictPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(retHashtable, "other_player"));
			m_hasConflict = true;
		}
		catch (Exception)
		{
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}

	public override string ToString()
	{
		return base.ToString() + string.Format(" - {0}, {1}", m_account.accountType, m_conflictResolution);
	}
}
