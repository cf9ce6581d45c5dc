using UnityEngine;

/// <summary>
/// Row for one target score; once the player's score reaches it, shows a star, reward or tick by
/// priority and switches the name theme.
/// </summary>
public class GUIElement_GameTargetScore : GUIElement_Base
{
	public UISprite iconSprite;
	public UISprite medalSprite;
	public UILabel nameLabel;
	public GUILabelTheme normalNameLabelTheme;
	public GUILabelTheme completeNameLabelTheme;
	public UILabel scoreLabel;
	public GUITransition tickTransition;
	public GUITransition starTransition;
	public GUITransition rewardTransition;

	public GameObject unitsIndicatorSeconds;

	private int m_targetScore;
	private int m_rewardStars;
	private Reward m_reward;

	public int PlayerScore { get; set; }
	public LeaderboardSorting Sorting { get; set; }

	public void SetupScore(TargetScore targetScoreData)
	{
		m_targetScore = targetScoreData.Score;

		nameLabel.text = targetScoreData.DisplayName;
		nameLabel.ApplyTheme(normalNameLabelTheme);

		UpdateScoreText();
		scoreLabel.enabled = true;

		// Medal targets use the medal sprite; other sources use the plain icon, hidden when no
		// icon name is given.
		if(targetScoreData.Source == TargetScoreSource.Medal)
		{
			medalSprite.enabled = true;
			medalSprite.spriteName = targetScoreData.IconName;
			iconSprite.enabled = false;
		}
		else
		{
			if(!string.IsNullOrEmpty(targetScoreData.IconName))
			{
				iconSprite.spriteName = targetScoreData.IconName;
				iconSprite.enabled = true;
			}
			else
			{
				iconSprite.enabled = false;
			}
			medalSprite.enabled = false;
		}

		unitsIndicatorSeconds.SetActive(Mission.Instance.Units == LeaderboardUnits.Second);

		// Completion marks snap hidden so a reused row does not keep the previous target's result.
		tickTransition.SnapHide();
		starTransition.SnapHide();
		rewardTransition.SnapHide();
		m_rewardStars = targetScoreData.RewardStars;
		m_reward = targetScoreData.Reward;
	}

	private void UpdateScoreText()
	{
		scoreLabel.text = Mission.Instance.Units.FormatScore(m_targetScore);
	}

	private void Update()
	{
		// Checked every frame; a target of zero never counts as met. Once met, the transitions are
		// shown and never hidden again here.
		if(m_targetScore != 0 && LeaderboardUtils.IsScoreEqualOrBetter(Sorting, PlayerScore, m_targetScore))
		{
			if(m_rewardStars > 0)
			{
				starTransition.Show();
			}
			else if(m_reward)
			{
				rewardTransition.Show();
			}
			else
			{
				tickTransition.Show();
			}
			nameLabel.ApplyTheme(completeNameLabelTheme);
		}
	}
}
