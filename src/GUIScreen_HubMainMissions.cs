using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The world map: lists the main missions, shows the selected one on the map with its name and
/// cost, unlocks a locked one for coins, and plays an unlocked one as the main mission.
/// </summary>
public class GUIScreen_HubMainMissions : GUIScreen
{
	public GUIElementList missionList;
	public GUIMap map;

	[Header("Selected mission")]
	public UILabel nameLabel;
	public UILabel costLabel;
	public GUIButton playButton;
	public GUIButton unlockButton;

	private Mission m_selectedMission;

	/// <summary>
	/// Selects the mission on the map; it stays selected when the screen opens later.
	/// </summary>
	public void SelectMission(Mission mission)
	{
		m_selectedMission = mission;
		if (IsOpen)
		{
			UpdateSelection(false);
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();

		if (!m_selectedMission)
		{
			// The main mission being played, found among the main missions by its name.
			List<Mission> missions = Singleton<MissionManager>.Instance.mainMissions;
			Mission current = Mission.Instance ? missions.Find(m => m.name == Mission.Instance.name) : null;
			m_selectedMission = current ? current : missions[0];
		}

		missionList.ClearElements();
		foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
		{
			GUIElement_ShopItem element = missionList.AddElement<GUIElement_ShopItem>();
			element.Item = mission;
			element.button.Clicked = OnMissionClicked;
		}
		missionList.UpdateElementPositions();

		playButton.Clicked += OnPlayClicked;
		unlockButton.Clicked += OnUnlockClicked;

		UpdateSelection(true);
	}

	public override void OnClosing()
	{
		base.OnClosing();

		playButton.Clicked -= OnPlayClicked;
		unlockButton.Clicked -= OnUnlockClicked;
	}

	/// <summary>
	/// Back leaves the screen for the one beneath it.
	/// </summary>
	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	private void UpdateSelection(bool snap)
	{
		missionList.ForEachElement<GUIElement_ShopItem>(e => e.IsSelected = e.Item == m_selectedMission);
		map.SetLocation(m_selectedMission.locationName, snap);

		GUIUtils.SetTerm(nameLabel, m_selectedMission.displayName);
		bool unlocked = m_selectedMission.Unlocked;
		costLabel.text = unlocked ? string.Empty : m_selectedMission.CurrentCost.ToString("N0");
		playButton.gameObject.SetActive(unlocked);
		unlockButton.gameObject.SetActive(!unlocked);
		unlockButton.IsDisabled = SaveGameManager.Coins < m_selectedMission.CurrentCost;
	}

	private void OnMissionClicked(GUIButton button)
	{
		GUIElement_ShopItem element = missionList.FindElement<GUIElement_ShopItem>(e => e.button == button);
		SelectMission((Mission)element.Item);
	}

	private void OnUnlockClicked(GUIButton button)
	{
		if (m_selectedMission.Unlocked || SaveGameManager.Coins < m_selectedMission.CurrentCost)
		{
			return;
		}

		SaveGameManager.BuyItem(m_selectedMission.CurrentCost, m_selectedMission.name);
		SaveGameManager.Save();
		UpdateSelection(false);
	}

	private void OnPlayClicked(GUIButton button)
	{
		Singleton<MissionManager>.Instance.SelectMainMission(m_selectedMission);
	}
}
