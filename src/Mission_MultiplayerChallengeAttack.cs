using UnityEngine;

/// <summary>
/// A networked game of challenge rounds that lasts a fixed time; the game ends once gameDuration
/// seconds of mission time have passed.
/// </summary>
public class Mission_MultiplayerChallengeAttack : Mission_Multiplayer
{
	[Header("Challenge attack")]
	public float gameDuration = 180.0f;

	protected override void OnUpdateMission()
	{
		base.OnUpdateMission();
		if (Singleton<NetClient>.Instance.ClientBlackboard.GetElapsedMissionTime() >= gameDuration)
		{
			Finish();
		}
	}
}
