using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The rank-up screen: lists the objectives completed since they were last shown (challenges,
/// medals, starting mounts), finalises them so their stars count towards the rank, hands their
/// rewards to the gift piece, and shows the rank with its star progress. Continue goes back to
/// the title flow, which opens whatever comes next.
/// </summary>
public class GUIScreen_Rank : GUIScreen
{
	[Header("Objectives")]
	public GUIElementList objectiveList;

	[Header("Rank")]
	public UILabel rankLabel;
	public UILabel starsLabel;
	public UISprite starsProgressSprite;
	public GUIButton continueButton;

	private List<IObjective> m_objectives = new List<IObjective>();

	/// <summary>
	/// Nothing to show while every completed objective is finalised.
	/// </summary>
	public static bool CanSkipScreen()
	{
		return ChallengeManager.Instance.GetAllUnfinalisedObjectives().Count == 0;
	}

	public static void Show()
	{
		GUIScreenManager.SetScreen<GUIScreen_Rank>();
	}

	public override void OnOpening()
	{
		base.OnOpening();

		m_objectives = ChallengeManager.Instance.GetAllUnfinalisedObjectives();

		objectiveList.ClearElements();
		foreach (IObjective objective in m_objectives)
		{
			objectiveList.AddElement<GUIElement_RankUpObjective>().Setup(objective);
		}
		objectiveList.UpdateElementPositions();

		foreach (IObjective objective in m_objectives)
		{
			Finalise(objective);
		}
		SaveGameManager.Save();

		Singleton<RankManager>.Instance.Load();
		ChallengeManager.Instance.CountStars();
		UpdateRank();

		continueButton.Clicked += OnContinueClicked;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		continueButton.Clicked -= OnContinueClicked;
	}

	public override bool OnBack()
	{
		OnContinueClicked(continueButton);
		return true;
	}

	/// <summary>
	/// Marks the objective finalised; a reward objective's reward goes to the player through the
	/// gift piece under a new transaction id.
	/// </summary>
	private void Finalise(IObjective objective)
	{
		if (objective is Challenge)
		{
			((Challenge)objective).IsFinalised = true;
		}
		else if (objective is MissionMedal)
		{
			((MissionMedal)objective).IsFinalised = true;
		}
		else if (objective is MissionStartingMount)
		{
			((MissionStartingMount)objective).IsFinalised = true;
		}

		if (objective.Reward)
		{
			string transactionId = SaveGameManager.GenerateUniqueTransactionId("rank-");
			GUIPiece.Get<GUIPiece_Gift>().ShowGift(objective.Reward, transactionId, objective.Description);
		}
	}

	private void UpdateRank()
	{
		RankManager rankManager = Singleton<RankManager>.Instance;
		int starsToComplete = rankManager.CurrentRankDescriptor.starsToComplete;

		rankLabel.text = rankManager.CurrentRank.ToString();
		starsLabel.text = rankManager.StarsForCurrentRank + "/" + starsToComplete;
		starsProgressSprite.fillAmount = starsToComplete > 0 ? Mathf.Clamp01((float)rankManager.StarsForCurrentRank / starsToComplete) : 1f;
	}

	private void OnContinueClicked(GUIButton button)
	{
		GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
	}
}
