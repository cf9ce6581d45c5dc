using UnityEngine;

/// <summary>
/// A mount the player can start a mission on. It is complete once the mission has
/// requiredStars stars, and becomes selectable once finalised (on the rank screen, where it is
/// also given as a reward). Starting mounts are child objects of the mission; the mount asset
/// itself is loaded by name from "StartingMounts/".
/// </summary>
public class MissionStartingMount : Reward, IObjective
{
	[Header("Starting mount")]
	public string startingMountName;
	public int requiredStars;
	/// <summary>
	/// The localisation term shown when the mount is given or selected.
	/// </summary>
	public string selectTitle;
	
	[Header("Sign")]
	public Model signModel;
	public Bundle[] signBundles;
	
	private Mission m_mission;
	
	/// <summary>
	/// The mission holding this starting mount.
	/// </summary>
	public Mission mission
	{
		get
		{
			if (!m_mission)
			{
				m_mission = gameObject.GetComponentInParent<Mission>(true);
			}
			return m_mission;
		}
	}
	
	public string IconName { get { return mission.iconName; } }
	
	public string Description { get { return GUIUtils.GetTermTranslation(selectTitle); } }
	
	public int RewardStars { get { return 0; } }
	
	public Reward Reward { get { return this; } }
	
	public bool IsComplete
	{
		get { return mission.CurrentStars >= requiredStars; }
	}
	
	public bool IsFinalised
	{
		get { return SaveGameManager.GetStartingMountIsFinalised(mission.MissionId, name); }
		set { SaveGameManager.SetStartingMountIsFinalised(mission.MissionId, name, value); }
	}
	
	public override string AnalyticsDescription
	{
		get { return "starting_mount_" + name; }
	}
	
	/// <summary>
	/// Unlocks the mount and makes it the one the mission starts with.
	/// </summary>
	public override void GiveToPlayer(string transactionId)
	{
		IsFinalised = true;
		mission.SelectStartingMount(this);
	}
	
	/// <summary>
	/// Plays a voice line of the mount's sign model.
	/// </summary>
	public void SendVOEvent2D(VOEvent voEvent)
	{
		if (signModel && signModel.mesh)
		{
			VOSource voSource = signModel.mesh.VO;
			if (voSource)
			{
				voSource.HandleVOEvent2D(voEvent, true);
			}
		}
	}
}
