using UnityEngine;

public class GUIElement_CommonLeaderboardEntry : GUIElement_Base
{
    public UILabel rankLabel;
    public UISprite iconSprite;
    public UISprite medalSprite;
    public UILabel playerNameLabel;
    public UILabel scoreLabel;

    public GUILabelTheme normalPlayerNameTheme;
    public GUILabelTheme medalPlayerNameTheme;
    public GUILabelTheme medalCompletePlayerNameTheme;
    public GUILabelTheme dummyPlayerNameTheme;

    public	UISprite difficultySprite;
    public	string hardDifficultySpriteName = "gui_icon_hard";

    public UISprite			rewardSprite;
    public int				rewardSpriteNamePadding = 140;
    public string			customRewardSpriteName;
    public string			customCompleteRewardSpriteName;
    public string			starRewardSpriteName;
    public string			starCompleteRewardSpriteName;

    public UISprite           highlightSprite;
    public int                highlightIconSize = 128;

    /// <summary>
    /// Resets and sets every sprite each call, since pooled rows are reused for other entries.
    /// </summary>
    public void Setup(int rank, ILeaderboardEntry entry, LeaderboardUnits units, string playerName, bool highlight)
    {
        // Rank 3 shows as "3.".
        rankLabel.text = rank.ToString() + ".";
        playerNameLabel.text = playerName;
        playerNameLabel.ApplyTheme(GetPlayerNameTheme(entry));

        // Hidden by default; only a medal that is not finalised and has a reward or star prize
        // shows it.
        rewardSprite.enabled = false;

        if (entry.Category == LeaderboardEntryCategory.Medal)
        {
            if(!entry.Medal.IsFinalised
            && (entry.Medal.reward != null ||  entry.Medal.rewardStars != 0) )
            {
                // A custom reward beats stars; each has a complete and an unfinished sprite.
                if(entry.Medal.reward != null)
                {
                    rewardSprite.spriteName = entry.Medal.IsComplete ? customCompleteRewardSpriteName : customRewardSpriteName;
                    rewardSprite.enabled = true;
                }
                else if(entry.Medal.rewardStars != 0)
                {
                    rewardSprite.spriteName = entry.Medal.IsComplete ? starCompleteRewardSpriteName : starRewardSpriteName;
                    rewardSprite.enabled = true;
                }

                if (rewardSprite.enabled)
                {
                    // The name may grow when a reward sprite shows; nothing here resets this on
                    // reuse.
                    playerNameLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
                }
            }
            medalSprite.enabled = true;
            medalSprite.spriteName = entry.IconName;

            iconSprite.enabled = false;
        }
        else
        {
            medalSprite.enabled = false;
            iconSprite.enabled = true;
            // No icon name keeps the previous sprite.
            if (!string.IsNullOrEmpty(entry.IconName))
            {
                iconSprite.spriteName = entry.IconName;
            }
        }
        
        scoreLabel.text = units.FormatScore(entry.Score);

        if (entry.Difficulty == Difficulty.Hard)
        {
            difficultySprite.enabled = true;
            difficultySprite.spriteName = hardDifficultySpriteName;
        }
        else
        {
            difficultySprite.enabled = false;
        }

        // The highlight enlarges the icon, but nothing here shrinks it back on reuse.
        if (highlight)
        {
            highlightSprite.enabled = true;
            iconSprite.width = highlightIconSize;
            iconSprite.height = highlightIconSize;
        }
        else
        {
            highlightSprite.enabled = false;
        }
    }

    /// <summary>
    /// A finalised medal uses the dummy theme, like dummy entries; other medals differ by
    /// completion.
    /// </summary>
    GUILabelTheme GetPlayerNameTheme(ILeaderboardEntry entry)
    {
        switch (entry.Category)
        {
            case LeaderboardEntryCategory.Medal:
                return entry.Medal.IsFinalised ? dummyPlayerNameTheme : (entry.Medal.IsComplete ? medalCompletePlayerNameTheme : medalPlayerNameTheme);

            case LeaderboardEntryCategory.Dummy:
                return dummyPlayerNameTheme;

            default:
                return normalPlayerNameTheme;
        }
    }
}
