/*
 * Shows a progress bar and icon for an active booster or for the player's time-to-live, and slides
 * it vertically below whichever other HUD elements are on screen. While showing, each OnUpdate
 * refreshes the bar, icon and offset, and hides the piece once neither source remains. The slide
 * is tweened only when the target offset changes.
 */
using UnityEngine;

public class GUIPiece_GameBooster : GUIPiece
{
	#region UI Variables (Inspector)

	public float defaultOffset = 200f;
	public float offsetPadding = 60f;
	public float challengeListProgressOffset = 150f;
	public float coinCountOffset = 150f;
	public float pauseOffset = 200f;

	public UISprite iconSprite;
	public UISprite barSprite;

	public Transform offsetNode;

	#endregion


	#region Accessors

	/// <summary>
	/// True for a booster with progress above zero or a player with time to live; ShowIfNeeded
	/// relies on it to avoid showing an empty bar.
	/// </summary>
	public bool ShouldShow
	{
		get
		{
			if(Item_Booster.Instance && Item_Booster.Instance.CurrentProgress > 0f)
			{
				return true;
			}
			else if(Player.Instance && Player.Instance.HasTimeToLive)
			{
				return true;
			}

			return false;
		}
	}

	#endregion


	#region Public methods

	public void ShowIfNeeded()
	{
		if(ShouldShow)
		{
			Show();
		}
	}

	#endregion


	#region Member variables

	private float m_targetOffset;

	#endregion

	/// <summary>
	/// Starts from defaultOffset, adds pauseOffset when the pause screen is open, then adds at most
	/// one of: list window height plus padding, the progress offset, or the coin offset. E.g.
	/// paused with the progress popup up: 200 + 200 + 150 = 550.
	/// </summary>
	private void UpdateOffset()
	{
		float offset = defaultOffset;

		// are we showing the pause screen?
		if(GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
		{
			offset += pauseOffset;
		}

		GUIPiece_GameChallengeList challengeList = GUIPiece.Get<GUIPiece_GameChallengeList>();

		// is the challenge list visible onscreen?
		if(challengeList.IsShowingList)
		{
			offset += challengeList.listWindow.height + offsetPadding;
		}
		// challenge progress popup is visible onscreen?
		else if(challengeList.IsShowingProgress)
		{
			offset += challengeListProgressOffset;
		}
		else
		{
			// is the coin count visible onscreen?
			GUIPiece_GameCoinCount coinCount = GUIPiece.Get<GUIPiece_GameCoinCount>();
			if(coinCount.IsShowingCoinsOrTokens)
			{
				offset += coinCountOffset;
			}
		}

		// Comparing with the stored target stops the 0.5s tween restarting every frame, and
		// killing tweens first keeps two tweens from fighting over the node.
		if(m_targetOffset != offset)
		{
			m_targetOffset = offset;

			Go.killAllTweensWithTarget(offsetNode);

			Go.to(offsetNode, 0.5f, new GoTweenConfig()
				.localPosition(new Vector3(0, m_targetOffset))
				.setEaseType(GoEaseType.QuintOut)
			);
		}
	}

	protected void UpdateIcon()
	{
		// check if it's a booster
		if(Item_Booster.Instance)
		{
			iconSprite.spriteName = Item_Booster.Instance.iconName;
		}
		// check if it has a time to live
		else if(Player.Instance && Player.Instance.HasTimeToLive)
		{
			iconSprite.spriteName = Player.Instance.ModelIconName;
		}
	}
	
	protected override void OnShowing()
	{
		UpdateIcon();

		// The target matches the snapped position, so the next UpdateOffset tweens only if other
		// HUD elements demand more room.
		m_targetOffset = defaultOffset;
		offsetNode.localPosition = new Vector3(0, defaultOffset);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// update the offset
		UpdateOffset();

		// check if it's a booster
		if(Item_Booster.Instance)
		{
			barSprite.fillAmount = Item_Booster.Instance.CurrentProgress;
			iconSprite.spriteName = Item_Booster.Instance.iconName;

			UpdateOffset();
		}
		// check if it has a time to live
		else if(Player.Instance && Player.Instance.HasTimeToLive)
		{
			barSprite.fillAmount = Player.Instance.TimeToLiveRatio;
			iconSprite.spriteName = Player.Instance.ModelIconName;

			UpdateOffset();
		}
		else
		{
			// Reached when neither source remains; once hiding, OnUpdate no longer runs, so this
			// happens once.
			Hide();
		}
	}
}
