using System;
using UnityEngine;

/// <summary>
/// Row for one in-match challenge: a count label for multi-step count challenges, a best/current
/// bar for non-count ones, and a tick or star once complete.
/// </summary>
public class GUIElement_GameChallenge : GUIElement_Base
{
	public UISprite iconSprite;
	public UILabel descriptionLabel;
	public GUILabelTheme descriptionNormalTheme;
	public GUILabelTheme descriptionCompleteTheme;
	public GUILabelTheme descriptionDisabledTheme;

	public UISprite tickSprite;
	public UISprite starSprite;
	public UISprite barWindow;
	public UISprite barCurrentFillSprite;
	public UISprite barBestFillSprite;
	public GameObject countContainer;
	public UILabel countLabel;
	public int descriptionPadding = 10;

	public int defaultDescriptionWidth = 300;

	private Challenge m_challenge = null;
	private int m_lastCount;

	public Challenge Challenge
	{
		get { return m_challenge; }
		set
		{
			m_challenge = value;
			// Setting null only clears the reference; the widgets keep whatever the previous
			// challenge showed.
			if(m_challenge)
			{
				SetupChallenge();
			}
		}
	}

	private void SetupChallenge()
	{
		if(iconSprite)
		{
			iconSprite.spriteName = m_challenge.iconName;
			iconSprite.flip = m_challenge.mirrorMode ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
		}

		bool showBarWindow = false;
		bool showCount = false;
		Challenge_Count challengeCount = m_challenge as Challenge_Count;
		if(challengeCount)
		{
			// A count challenge needing a single step shows neither count nor bar, only the
			// description.
			showCount = challengeCount.countRequirements.count > 1;
			// Forces the first UpdateCompletion to write the label, since no real count equals -1.
			m_lastCount = -1;
		}
		else
		{
			showBarWindow = true;
		}

		barWindow.gameObject.SetActive(showBarWindow);
		countContainer.gameObject.SetActive(showCount);

		if(showBarWindow)
		{
			barCurrentFillSprite.fillAmount = m_challenge.CompletionRatio;
			barBestFillSprite.fillAmount = m_challenge.BestCompletionRatio;

			// Clamps the description so it ends descriptionPadding pixels before the bar's left
			// edge, never wider than the width captured in Awake.
			descriptionLabel.width = Mathf.Min(defaultDescriptionWidth, CalculateDescriptionWidthToFit(barWindow));
		}
		else if(showCount)
		{
			UpdateCompletion();
		}
		else
		{
			descriptionLabel.width = defaultDescriptionWidth;
		}

		descriptionLabel.text = m_challenge.Description;
		descriptionLabel.ApplyTheme(m_challenge.HasBasicRequirements ? descriptionNormalTheme : descriptionDisabledTheme);

		// Completion markers start hidden; UpdateCompletion turns them on every frame once the
		// ratio reaches 1.
		tickSprite.enabled = false;
		starSprite.gameObject.SetActive(false);
	}

	private void UpdateCompletion()
	{
		if(m_challenge)
		{
			if(m_challenge.CompletionRatio >= 1f)
			{
				if(m_challenge.RewardStars > 0)
				{
					starSprite.gameObject.SetActive(true);
					ShrinkLabelToFit(starSprite);
				}
				else
				{
					tickSprite.enabled = true;
				}

				descriptionLabel.ApplyTheme(descriptionCompleteTheme);

				barWindow.gameObject.SetActive(false);
				countContainer.gameObject.SetActive(false);
			}
			else if(m_challenge is Challenge_Count)
			{
				//Show progress
				Challenge_Count challengeCount = m_challenge as Challenge_Count;
				// Only rewrites the label when the count changes, avoiding per-frame string
				// formatting and relayout.
				if(challengeCount.countRequirements.count > 1 && challengeCount.Count != m_lastCount)
				{
					countLabel.text = string.Format("{0}/{1}", challengeCount.Count, challengeCount.countRequirements.count);
					ShrinkLabelToFit(countLabel);
					m_lastCount = challengeCount.Count;
				}
			}
			else
			{
				barCurrentFillSprite.fillAmount = m_challenge.CompletionRatio;
				barBestFillSprite.fillAmount = m_challenge.BestCompletionRatio;
			}
		}
	}

	private int CalculateDescriptionWidthToFit(UIWidget widget)
	{
		// Width from the label's local x to the widget's left bound in this transform's space,
		// minus padding; e.g. bound at 250, label at 20, padding 10 gives 220.
		return Mathf.RoundToInt(widget.CalculateBounds(transform).min.x - descriptionLabel.transform.localPosition.x) - descriptionPadding;
	}

	private void ShrinkLabelToFit(UIWidget widget)
	{
		int maxWidth = CalculateDescriptionWidthToFit(widget);
		if(descriptionLabel.width > maxWidth) descriptionLabel.width = maxWidth;
	}

	private void Awake()
	{
		// The scene-authored label width becomes the default that later shrinking starts from.
		defaultDescriptionWidth = descriptionLabel.width;
	}

	private void Update()
	{
		UpdateCompletion();
	}
}
