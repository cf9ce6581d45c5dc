using UnityEngine;

/// <summary>
/// Standings row for one multiplayer player: points as toggles or a bar, challenge result marks,
/// placement and added points, power-up targeting and a win effect.
/// </summary>
public class GUIElement_GameNetPlayerPoints : GUIElement_Base
{
	public UILabel nameLabel;
	public GUILabelTheme localNameLabelTheme;
	public GUILabelTheme remoteNameLabelTheme;
	public GUILabelTheme disconnectedNameLabelTheme;
	public UISprite costumeSprite;
	public UISprite tickSprite;
	public UISprite crossSprite;
	public GUIElementList pointList;
	public GameObject progressBarRoot;
	public UISprite progressBarFill;
	public UIWidget powerupTargetIndicator;
	public UISprite powerupReceivedSprite;
	public Sound receivePowerupSound;
	public GUIButton button;
	public GameObject winEffectPrefab;
	public UIWidget winEffectParent;
	public UIWidget winWidget;
	public GameObject pingWarningRoot;

	[Header("Placement and added points")]
	public GUITransition placementTransition;
	public UILabel placementLabel;
	public UISprite placementSprite;
	public string[] placementSpriteNames;
	public Sound addedPointsVO;
	public Sound removedPointsVO;
	public UILabel addedPointsLabel;
	public GUILabelTheme addedPointsLabelTheme;
	public GUILabelTheme removedPointsLabelTheme;

	public float resultPunchScale = 1.5f;
	public float resultPunchDuration = 0.5f;
	public float progressBarLerpSpeed = 6f;

	public float showTargetIndicatorDuration = 0.25f;
	public float receivePowerupAnimDuration = 0.8f;
	public float receivePowerupAnimScale = 1.25f;
	public float receivePowerupHideDuration = 0.25f;
	public float winWidgetShowDuration = 0.5f;

	private int m_playerUID;
	private int m_maxPoints;
	private int m_startingPoints;
	private int m_addedPoints;
	private int m_challengePlacement;
	private GUISpeechBubble m_speechBubble;
	private bool m_isPowerupTarget = false;
	private float m_targetBarFill = 0f;
	private bool m_hasPlayedWinEffect = false;
	private GameObject m_winEffectInstance = null;

	public int PlayerUID
	{
		get { return m_playerUID; }
	}

	public string PlayerName
	{
		get { return nameLabel.text; }
	}

	public bool IsLocalPlayer
	{
		// Compares against the local UID on every read, so it follows NetManager rather than
		// caching.
		get { return m_playerUID == NetManager.Instance.LocalPlayerUID; }
	}

	public bool IsShowingAddedPoints
	{
		get { return placementTransition.IsShowing; }
	}

	public bool IsPowerupTarget
	{
		get { return m_isPowerupTarget; }
		set
		{
			// Only acts on a real change, so setting the same value twice does not restart the
			// show or hide tween.
			if(!m_isPowerupTarget && value)
			{
				// Kills running tweens on both the widget (alpha) and its transform (scale) so a
				// reversal mid-animation does not fight the new tween.
				Go.killAllTweensWithTarget(powerupTargetIndicator);
				Go.killAllTweensWithTarget(powerupTargetIndicator.transform);
				powerupTargetIndicator.transform.localScale = Vector3.zero;
				powerupTargetIndicator.alpha = 0f;
				// Alpha fades in over half the scale time, so the indicator is fully opaque before
				// the back-out overshoot finishes.
				Go.to(powerupTargetIndicator, showTargetIndicatorDuration / 2f, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.Linear));
				Go.to(powerupTargetIndicator.transform, showTargetIndicatorDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut));
			}
			else if(m_isPowerupTarget && !value)
			{
				Go.killAllTweensWithTarget(powerupTargetIndicator);
				Go.killAllTweensWithTarget(powerupTargetIndicator.transform);
				Go.to(powerupTargetIndicator, showTargetIndicatorDuration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.Linear));
				Go.to(powerupTargetIndicator.transform, showTargetIndicatorDuration, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.QuadIn));
			}

			m_isPowerupTarget = value;
		}
	}

	public Vector3 TargetPlayerPosition
	{
		get { return costumeSprite.transform.position; }
	}

	public void Setup(ClientBlackboard clientBlackboard, BlackboardPlayer player)
	{
		m_playerUID = player.uid;

		//Turn off winEffect
		winWidget.gameObject.SetActive(false);
		// Only the reference is dropped here; an existing instance is destroyed in PlayWinEffect
		// or OnDisable.
		m_winEffectInstance = null;
		m_hasPlayedWinEffect = false;

		nameLabel.text = player.displayName;
		nameLabel.ApplyTheme(GetNameLabelTheme(player));

		costumeSprite.spriteName = player.GetAvatarIconName();

		m_isPowerupTarget = false;
		powerupTargetIndicator.transform.localScale = Vector3.zero;
		powerupTargetIndicator.alpha = 0f;

		Mission_Multiplayer missionMultiplayer = Mission.Instance as Mission_Multiplayer;
		if(missionMultiplayer)
		{
			// Rebuilds the point display only when the mission's maximum changes from what this
			// row last used; m_maxPoints starts at 0.
			if(missionMultiplayer.maxPoints != m_maxPoints)
			{
				m_maxPoints = missionMultiplayer.maxPoints;
				// Up to 10 points are drawn as individual toggles; above that a fill bar is used
				// instead.
				if(missionMultiplayer.maxPoints <= 10)
				{
					SetupPointsDiscrete(missionMultiplayer.maxPoints);
				}
				else
				{
					SetupPointsBar();
				}
			}
		}
		else
		{
			pointList.gameObject.SetActive(false);
			progressBarRoot.SetActive(false);
		}

		UpdateStatus(clientBlackboard, player);
	}

	public void UpdateStatus(ClientBlackboard clientBlackboard, BlackboardPlayer player)
	{
		UpdateResult(tickSprite, player.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful);
		UpdateResult(crossSprite, player.challengeStatus == BlackboardPlayer.ChallengeStatus.Failed);

		for(int i = 0; i < pointList.ElementCount; ++i)
		{
			// Snaps toggles without animation so the row reflects current points;
			// ShowChallengePlacement animates the change afterwards.
			pointList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled((i < player.gamePoints), false);
		}

		// e.g. 3 of 12 points gives a target fill of 0.25; Update eases the bar toward it.
		m_targetBarFill = (float)player.gamePoints / m_maxPoints;

		// Points before this challenge and the points it adds are kept separately so
		// ShowChallengePlacement can animate the difference.
		m_startingPoints = player.gamePoints;
		m_addedPoints = player.challengePoints;
		m_challengePlacement = player.challengePlacement;

		// Disconnected players' avatars are dimmed to 30% brightness.
		float colorMultiplier = player.connectionState == BlackboardPlayer.ConnectionState.Connected ? 1f : 0.3f;
		costumeSprite.color = new Color(colorMultiplier, colorMultiplier, colorMultiplier);

		nameLabel.ApplyTheme(GetNameLabelTheme(player));

		if(player.isWinner && !m_hasPlayedWinEffect)
		{
			PlayWinEffect();
			// A winner's bar is driven full regardless of the point ratio.
			m_targetBarFill = 1f;
		}

		UpdatePingState(player);
	}

	public void ReceivePowerup(Powerup powerup, UIWidget fromWidget)
	{
		//Get an icon
		powerupReceivedSprite.gameObject.SetActive(true);

		Go.killAllTweensWithTarget(powerupReceivedSprite);
		Go.killAllTweensWithTarget(powerupReceivedSprite.transform);

		// The icon starts at the source widget's world position and size, then flies to the
		// avatar.
		powerupReceivedSprite.transform.position = fromWidget.transform.position;
		powerupReceivedSprite.transform.localScale = Vector3.one;
		powerupReceivedSprite.alpha = 1f;
		powerupReceivedSprite.width = fromWidget.width;
		powerupReceivedSprite.height = fromWidget.height;
		powerupReceivedSprite.spriteName = powerup.iconName;

		//Animate it in
		Vector3 toLocalPosition = costumeSprite.transform.localPosition;
		// Final scale makes the icon match the avatar width, e.g. avatar 80 over source 40 ends at
		// scale 2.
		float endScale = (float)costumeSprite.width / fromWidget.width;
		Go.to(powerupReceivedSprite.transform, receivePowerupAnimDuration, new GoTweenConfig().localPosition(toLocalPosition).setEaseType(GoEaseType.QuadInOut).onComplete(OnReceivePowerupComplete));

		// Scale grows to the punch scale in the first half, then settles to the end scale in the
		// second half of the same duration as the move.
		var punch = new GoTweenChain()
			.append(new GoTween(powerupReceivedSprite.transform, receivePowerupAnimDuration / 2f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).scale(receivePowerupAnimScale)))
			.append(new GoTween(powerupReceivedSprite.transform, receivePowerupAnimDuration / 2f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).scale(endScale)));
		punch.autoRemoveOnComplete = true;
		punch.play();

		//Play sound
		SoundManager.Instance.PlaySound(receivePowerupSound, SoundGroup.UI);
	}

	private void OnReceivePowerupComplete(AbstractGoTween goTween)
	{
		Go.killAllTweensWithTarget(powerupReceivedSprite);
		Go.killAllTweensWithTarget(powerupReceivedSprite.transform);

		// Snaps the icon exactly onto the avatar at its native size before the hide animation,
		// undoing any drift from the scale tweens.
		powerupReceivedSprite.transform.localPosition = costumeSprite.transform.localPosition;
		powerupReceivedSprite.alpha = 1f;
		powerupReceivedSprite.transform.localScale = Vector3.one;
		powerupReceivedSprite.width = costumeSprite.width;
		powerupReceivedSprite.height = costumeSprite.height;

		//Animate out
		Go.to(powerupReceivedSprite, receivePowerupHideDuration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.Linear));
		Go.to(powerupReceivedSprite.transform, receivePowerupHideDuration, new GoTweenConfig().scale(0.01f).setEaseType(GoEaseType.QuartIn));
	}

	private GUILabelTheme GetNameLabelTheme(BlackboardPlayer player)
	{
		if(player.uid == NetManager.Instance.LocalPlayerUID)
		{
			return localNameLabelTheme;
		}
		else if(player.connectionState == BlackboardPlayer.ConnectionState.Connected)
		{
			return remoteNameLabelTheme;
		}
		else
		{
			return disconnectedNameLabelTheme;
		}
	}

	/// <summary>
	/// Rebuilds the toggle list only when its count differs, keeping existing elements otherwise.
	/// </summary>
	private void SetupPointsDiscrete(int maxPoints)
	{
		pointList.gameObject.SetActive(true);
		progressBarRoot.SetActive(false);

		if(pointList.ElementCount != maxPoints)
		{
			pointList.ClearElements();
			for(int i = 0; i < maxPoints; ++i)
			{
				pointList.AddElement<GUIElement_CommonToggleSprite>();
			}
			pointList.UpdateElementPositions();
		}
	}

	private void SetupPointsBar()
	{
		pointList.gameObject.SetActive(false);
		progressBarRoot.SetActive(true);
		// The bar starts empty, so Update animates it up to the first target.
		progressBarFill.fillAmount = 0f;
	}

	private void UpdateResult(UISprite sprite, bool enable)
	{
		if(enable)
		{
			// The punch plays only when the mark becomes visible, not on every status update while
			// it stays shown.
			if(!sprite.gameObject.activeSelf)
			{
				sprite.gameObject.SetActive(true);
				Go.killAllTweensWithTarget(sprite.transform);
				Go.to(sprite.transform, resultPunchDuration, new GoTweenConfig().scale(resultPunchScale).setEaseType(GoEaseType.Punch));
			}
		}
		else
		{
			sprite.gameObject.SetActive(false);
		}
	}

	private void UpdatePingState(BlackboardPlayer player)
	{
		// A null player hides the warning; any ping state other than Low shows it.
		pingWarningRoot.SetActive(player != null && player.pingState != BlackboardPlayer.PingState.Low);
	}

	public void ShowChallengePlacement()
	{
		// Ignored while the placement is already showing, so repeated calls do not replay sounds
		// or toggle animations.
		if(!placementTransition.IsShowing)
		{
			//Setup text
			if(m_addedPoints > 0 && m_challengePlacement > 0 && m_challengePlacement <= placementSpriteNames.Length)
			{
				placementSprite.spriteName = placementSpriteNames[m_challengePlacement - 1];
			}
			else
			{
				placementSprite.spriteName = string.Empty;
			}
			placementLabel.enabled = m_challengePlacement == 1 && m_addedPoints > 0;

			if(m_addedPoints != 0)
			{
				addedPointsLabel.ApplyTheme(m_addedPoints >= 0 ? addedPointsLabelTheme : removedPointsLabelTheme);
				// Positive values get an explicit "+"; negative values already carry "-" from
				// ToString.
				addedPointsLabel.text = (m_addedPoints > 0 ? "+" : string.Empty) + m_addedPoints.ToString();
				addedPointsLabel.enabled = true;
			}
			else
			{
				addedPointsLabel.enabled = false;
			}

			//Start animation
			placementTransition.Show();

			if(IsLocalPlayer)
			{
				if(m_addedPoints > 0)
				{
					SoundManager.Instance.PlaySound(addedPointsVO, SoundGroup.UI);
				}
				else if(m_addedPoints < 0)
				{
					SoundManager.Instance.PlaySound(removedPointsVO, SoundGroup.UI);
				}
			}

			// Gained points animate on from the old total, capped at the number of toggles; with
			// the bar layout the list is empty and neither loop runs.
			for(int i = m_startingPoints; i < Mathf.Min((m_startingPoints + m_addedPoints), pointList.ElementCount); ++i)
			{
				pointList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(true, true);
			}
			// Lost points animate off from the highest old point down to the new total, floored at
			// zero; e.g. 5 points minus 2 turns off indices 4 and 3.
			for(int i = Mathf.Min(m_startingPoints, pointList.ElementCount) - 1; i >= Mathf.Max(m_startingPoints + m_addedPoints, 0); --i)
			{
				pointList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(false, true);
			}
		}
	}

	public void HideChallengePlacement()
	{
		UpdateResult(tickSprite, false);
		UpdateResult(crossSprite, false);
		placementTransition.Hide();
	}

	public void PlayWinEffect()
	{
		//Instance an effect
		Go.killAllTweensWithTarget(winWidget);
		winWidget.gameObject.SetActive(true);
		winWidget.alpha = 0f;
		Go.to(winWidget, winWidgetShowDuration, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.Linear));

		if(m_winEffectInstance)
		{
			Destroy(m_winEffectInstance);
		}
		// Any earlier instance is destroyed first so only one effect exists per row.
		m_winEffectInstance = GUIUtils.Instantiate(winEffectPrefab, winEffectParent, true, false);

		m_hasPlayedWinEffect = true;
	}

	private void OnEnable()
	{
		tickSprite.gameObject.SetActive(false);
		crossSprite.gameObject.SetActive(false);

		// Resets the targeting flag without tweening; a later true value then runs the show
		// animation.
		m_isPowerupTarget = false;
		powerupReceivedSprite.gameObject.SetActive(false);
		powerupTargetIndicator.gameObject.SetActive(true);

		if(m_speechBubble)
		{
			m_speechBubble.HideSpeech(false);
		}
	}

	/// <summary>
	/// Stops tweens that would otherwise keep animating this row's widgets while it is inactive,
	/// and removes the spawned effect.
	/// </summary>
	private void OnDisable()
	{
		Go.killAllTweensWithTarget(powerupReceivedSprite);
		Go.killAllTweensWithTarget(powerupReceivedSprite.transform);
		Go.killAllTweensWithTarget(powerupTargetIndicator);
		Go.killAllTweensWithTarget(powerupTargetIndicator.transform); ;
		Go.killAllTweensWithTarget(winWidget);

		if(m_winEffectInstance)
		{
			Destroy(m_winEffectInstance);
		}
	}
	
	private void Awake()
	{
		m_speechBubble = GetComponent<GUISpeechBubble>();
		pingWarningRoot.SetActive(false);
	}

	private void Update()
	{
		if(progressBarRoot.activeSelf)
		{
			if(progressBarFill.fillAmount != m_targetBarFill)
			{
				//If we've won then increase lerp speed
				float lerpSpeedMultiplier = m_hasPlayedWinEffect ? 2f : 1f;
				progressBarFill.fillAmount = Mathf.Lerp(progressBarFill.fillAmount, m_targetBarFill, Time.deltaTime * progressBarLerpSpeed * lerpSpeedMultiplier);
				// Lerp only approaches the target asymptotically, so it snaps once within 0.01 to
				// stop updating.
				if(Mathf.Abs(progressBarFill.fillAmount - m_targetBarFill) < 0.01f)
				{
					progressBarFill.fillAmount = m_targetBarFill;
				}
			}
		}
	}
}
