using UnityEngine;

/// <summary>
/// Hub listing row for one objective, either a mission medal or a challenge.
/// </summary>
public class GUIElement_HubChallenge : GUIElement_Base
{
	public UISprite iconSprite;
	public UISprite medalIconSprite;
	public UILabel descriptionLabel;
	public GUILabelTheme descriptionEnabledTheme;
	public GUILabelTheme descriptionDisabledTheme;
	public GUIButton skipButton;

	private IObjective m_objective;

	public IObjective Objective
	{
		get { return m_objective; }
		set
		{
			m_objective = value;

			// A null objective or one of any other type leaves the widgets as they were.
			if(m_objective != null)
			{
				if(m_objective is MissionMedal)
				{
					medalIconSprite.spriteName = m_objective.IconName;
					medalIconSprite.enabled = true;
					iconSprite.enabled = false;

					// Medal descriptions are localisation terms; challenge descriptions below are
					// set as literal text.
					GUIUtils.SetTerm(descriptionLabel, m_objective.Description);
					descriptionLabel.ApplyTheme(descriptionEnabledTheme);

					skipButton.gameObject.SetActive(false);
				}
				else if(m_objective is Challenge)
				{
					Challenge challenge = m_objective as Challenge;

					iconSprite.spriteName = m_objective.IconName;
					iconSprite.enabled = true;
					iconSprite.flip = challenge.mirrorMode ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

					medalIconSprite.enabled = false;

					descriptionLabel.text = m_objective.Description;
					descriptionLabel.ApplyTheme(challenge.HasBasicRequirements ? descriptionEnabledTheme : descriptionDisabledTheme);

					// The skip button is shown only for a challenge with basic requirements.
					skipButton.gameObject.SetActive(challenge.HasBasicRequirements);
				}
			}
		}
	}

	public Item_ChallengeStar ChallengeStar { get; set; }
}
