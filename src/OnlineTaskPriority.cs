/// <summary>
/// Priority of an OnlineTask, declared from the most to the least urgent: OnlineManager always
/// runs the queued task declared first here, and tasks of equal priority in the order they were
/// added.
/// </summary>
public enum OnlineTaskPriority
{
	LinkAccount,
	DownloadSaveGame,
	UploadSaveGame,
	ServerStatus,
	UpdateProfile,
	UpdateDevice,
	LookupFriends,
	LookupFriendsById,
	RankPrediction,
	SubmitSupportTicket,
	SubmitHighScore,
	SubmitRating,
	SubmitCountlyRequest,
}
