using UnityEngine;

[System.Serializable]
public class GUIElement_RankUpObjective : GUIElement_Base
{
	public UIWidget background;
	public UISprite icon;
	public UILabel descriptionLabel;
	public GUILabelTheme descriptionNormalTheme;
	public GUILabelTheme descriptionCompleteTheme;
	public GUILabelTheme descriptionDisabledTheme;
	public UIWidget fadeWidget;

	[Header("Medal objective")]
	public GameObject medalObjectiveContainer;
	public UISprite medalIcon;
	public UILabel medalNameLabel;
	public UILabel medalMissionNameLabel;
	public string medalMissionNameTerm = "ON_MISSION_NAME";
	
	[Header("Star count objective")]
	public GameObject starCountObjectiveContainer;
	public UILabel starCountLabel;
	public UILabel starCountMissionLabel;
	public string starCountMissionTerm = "ON_MISSION_NAME";

	[Header("Reward star")]
	public GameObject starContainer;
	public UISprite starSprite;
	public UISprite starGlowSprite;
	public UISprite starBackgroundSprite;

	[Header("Reward")]
	public GameObject rewardContainer;
	public UIWidget rewardIconSprite;
	public UISprite rewardIconBackgroundSprite;
	
	private IObjective m_objective;
	
	
	//-------------//
	// Public Data //
	//-------------//
	
	public IObjective Objective
	{
		get { return m_objective; }
	}

	
	/// <summary>
	/// Fills the card from an objective; the type picks which description layout shows.
	/// </summary>
	public void Setup(IObjective objective)
	{
		m_objective = objective;
		
		// Set main objective icon
		if (!string.IsNullOrEmpty(m_objective.IconName))
		{
			icon.spriteName = m_objective.IconName;
			icon.flip = UIBasicSprite.Flip.Nothing;
		}
		
		// Setup objective description
		if (m_objective is MissionMedal)
		{
			medalObjectiveContainer.SetActive(true);
			starCountObjectiveContainer.SetActive(false);
			descriptionLabel.enabled = false;
			
			var medal = m_objective as MissionMedal;
			
			// Set the overriden icon
			icon.spriteName = medal.mission.iconName;
			
			// Set medal name
			medalIcon.spriteName = m_objective.IconName;
			
			GUIUtils.SetTerm(medalNameLabel, medal.Description);
			medalNameLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
			
			// Set mission name if it isn't the current mission
			if (Mission.Instance.name == medal.mission.name)
			{
				medalMissionNameLabel.enabled = false;
			}
			else
			{
				medalMissionNameLabel.enabled = true;
				GUIUtils.SetTerm(medalMissionNameLabel, medalMissionNameTerm, GUIUtils.GetTermTranslation(medal.mission.displayName));
			}
		}
		else if (m_objective is MissionStartingMount)
		{
			var temp = m_objective as MissionStartingMount;
			starCountObjectiveContainer.SetActive(true);
			medalObjectiveContainer.SetActive(false);
			descriptionLabel.enabled = false;
			starCountLabel.text = temp.requiredStars.ToString();
			GUIUtils.SetTerm(starCountMissionLabel, starCountMissionTerm, GUIUtils.GetTermTranslation(temp.mission.displayName));
			starCountMissionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
		}
		else if (m_objective is Challenge)
		{
			var challenge = m_objective as Challenge;
			
			// Mirror-mode challenges show the icon flipped.
			icon.flip = challenge.mirrorMode ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
			
			medalObjectiveContainer.SetActive(false);
			starCountObjectiveContainer.SetActive(false);
			descriptionLabel.text = m_objective.Description;
			descriptionLabel.enabled = true;
			// Challenges missing basic requirements get the disabled theme unless already
			// complete.
			descriptionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : (challenge.HasBasicRequirements ? descriptionNormalTheme : descriptionDisabledTheme));
		}
		else
		{
			medalObjectiveContainer.SetActive(false);
			starCountObjectiveContainer.SetActive(false);
			descriptionLabel.text = m_objective.Description;
			descriptionLabel.enabled = true;
			descriptionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
		}
		
		// Set reward visibility and setup
		if (m_objective.RewardStars == 0)
		{
			// Hide star container
			starContainer.SetActive(false);
			
			if (m_objective.Reward)
			{
				// Show reward container
				rewardContainer.SetActive(true);
		
				// Parent the reward icon appropriately
				rewardIconSprite.transform.parent = rewardContainer.transform;
				rewardIconSprite.transform.localPosition = Vector3.zero;
				rewardIconSprite.transform.localRotation = Quaternion.identity;
				rewardIconSprite.transform.localScale = Vector3.one;
				// The icon stays present but only drawn once the objective is complete.
				rewardIconSprite.enabled = m_objective.IsComplete;
			}
			else
			{
				// Hide reward container
				rewardContainer.SetActive(false);
			}
		}
		else
		{
			// Hide reward container
			rewardContainer.SetActive(false);
			
			// Parent the star depending on state
			if (m_objective.IsComplete)
			{
				starSprite.gameObject.SetActive(true);
				
				// The star is reparented and reset the same way.
				starSprite.transform.parent = starContainer.transform;
				starSprite.transform.localPosition = Vector3.zero;
				starSprite.transform.localRotation = Quaternion.identity;
				starSprite.transform.localScale = Vector3.one;
				starSprite.enabled = true;
				
				// Show star container
				starContainer.SetActive(true);
			}
			else
			{
				// Hide star container
				starContainer.SetActive(false);
			}
		}
	}
}
