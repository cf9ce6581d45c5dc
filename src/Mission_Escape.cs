/// <summary>
/// A single player run scored by distance: how far the player gets ahead of the threat.
/// </summary>
public class Mission_Escape : Mission_Singleplayer
{
	public override int Score { get { return CurrentDistance; } }
	public override LeaderboardUnits Units { get { return LeaderboardUnits.Metre; } }

	protected override void OnUpdateMission()
	{
		base.OnUpdateMission();
		GUIPiece.Get<GUIPiece_GameScore>().SetScore(Score);
	}
}
