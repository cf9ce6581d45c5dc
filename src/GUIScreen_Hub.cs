using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Home hub: plays the camera transition from the title, idles the camera, shows the go button and
/// opens pending conflicts, links and gifts.
/// </summary>
public class GUIScreen_Hub : GUIScreen 
{
	public const string HasEnteredHubKey                        = "gui_entered_hub";

	[Header("Camera transition")]
	public AnimationClip cameraTransitionAnim;
	public float cameraTransitionAnimSpeed                      = 1.5f;
	public float cameraTransitionBlendDuration                  = 0.25f;
	public float cameraTransitionFinishedRatio                  = 0.8f;
	public float cameraTransitionFadeUIRatio                    = 0.6f;

	public Sound[] cameraTransitionSounds;

	[Header("Camera target")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType                            = GoEaseType.SineInOut;
	public float cameraEaseDuration                             = 0.5f;

	[Header("Camera idle")]
	public FloatRange cameraIdlePeriod                          = new FloatRange(2f, 4f);
	public Vector3Range cameraIdleOffset                        = new Vector3Range(-0.25f, -0.15f, -20f, 0.25f, 0.15f, -20f);
	public Vector3Range cameraIdleRotation                      = new Vector3Range();

	private Vector3 m_cameraIdleOffset                          = new Vector3();
	private Vector3 m_cameraIdleTargetOffset                    = new Vector3();
	private Vector3 m_cameraIdleRotation                        = new Vector3();
	private Vector3 m_cameraIdleTargetRotation                  = new Vector3();
	private float m_cameraIdlePeriod                            = 0;
	private float m_cameraIdleTimer                             = 0;

	private bool m_hasUpdatedCameraSinceClosing                 = false;

	[Header("Gift window")]
	public GUITransition giftWindowTransition;
	public GUIButton giftWatchVideoButton;

	[Header("Go button")]
	public float goButtonTransitionDelay                        = 2f;

	[Header("Touch interaction")]
	public GUITouchInteraction touchInteraction;
	public GUITransition backButtonTransition;

	public Vector2 showBackButtonDragDistance                   = new Vector2(15f, 15f);
	public Vector2 hideBackButtonDragDistance                   = new Vector2(10f, 10f);

	private bool m_isTransitioningFromTitle                     = false;

	private GUIScreen m_subScreenToShow;
	private string m_subScreenBackgroundName;

	/// <summary>
	/// A GUIScreen converts to bool, so this is true while a sub-screen is queued to open after the
	/// title transition.
	/// </summary>
	public bool IsTransitioningFromTitleToScreen { get { return m_subScreenToShow; } }

	public void TransitionFromTitle(GUIScreen subScreen = null, string backgroundName = "")
	{
		m_isTransitioningFromTitle = true;
		m_subScreenToShow = subScreen;
		m_subScreenBackgroundName = backgroundName;
		// The title stays in the stack beneath the hub, so OnBack can pop back to it.
		GUIScreenManager.SetScreens(this, GUIScreen.Get<GUIScreen_Title>());

		MainCamera.Instance.transitionHelper.Play(cameraTransitionAnim, cameraTransitionAnimSpeed);
		// A zero period makes the first idle update roll fresh random targets while starting from
		// no offset.
		m_cameraIdleTimer = m_cameraIdlePeriod = 0f;
		m_cameraIdleOffset = m_cameraIdleTargetOffset = Vector3.zero;
		m_cameraIdleRotation = m_cameraIdleTargetRotation = Vector3.zero;

		SoundManager.Instance.PlayRandomSound(cameraTransitionSounds, SoundGroup.UI);
	}

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget) 
	{
		// Rebuilt from the initial target every frame, so idle and drag offsets are added fresh
		// and never build up.
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		
		if(MainCamera.Instance.transitionHelper.IsPlaying)
		{
			// The ease runs over the blend duration only, so the camera catches up to the
			// animation within cameraTransitionBlendDuration of elapsed time.
			float ratio = MathUtils.GetEaseRatio(cameraEaseType, elapsedTime, cameraTransitionBlendDuration);
			currentTarget.offset = Vector3.Lerp(currentTarget.offset, MainCamera.Instance.transitionHelper.offset, ratio);
			currentTarget.rotation = Vector3.Lerp(currentTarget.rotation, MainCamera.Instance.transitionHelper.rotation, ratio);
			currentTarget.fovScale = Mathf.Lerp(currentTarget.fovScale, MainCamera.Instance.transitionHelper.fovScale, ratio);
		}
		else
		{
			// The 0.1 floor keeps a zero or negative duration from being used as the ease length.
			currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
			UpdateCameraIdle(deltaTime, ref currentTarget);
			UpdateCameraUserInput(ref currentTarget);
		}

		m_hasUpdatedCameraSinceClosing = true;

		return true;
	}

	void UpdateCameraIdle(float deltaTime, ref CameraTarget currentTarget)
	{
		m_cameraIdleTimer += deltaTime;
		if (m_cameraIdleTimer >= m_cameraIdlePeriod)
		{
			// Each cycle starts where the last one ended, so the idle drift never jumps.
			m_cameraIdleOffset = m_cameraIdleTargetOffset;
			m_cameraIdleRotation = m_cameraIdleTargetRotation;

			m_cameraIdleTargetOffset = cameraIdleOffset.GetRandomValue();
			m_cameraIdleTargetRotation = cameraIdleRotation.GetRandomValue();
			m_cameraIdlePeriod = cameraIdlePeriod.GetRandomValue();

			m_cameraIdleTimer = 0f;
		}

		// Guards the division inside the ease function while the period is still zero.
		if (m_cameraIdlePeriod > 0f)
		{
			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.SineInOut);
			float ratio = easeFunc(m_cameraIdleTimer, 0f, 1f, m_cameraIdlePeriod);
			currentTarget.offset += Vector3.Lerp(m_cameraIdleOffset, m_cameraIdleTargetOffset, ratio);
			currentTarget.rotation += Vector3.Lerp(m_cameraIdleRotation, m_cameraIdleTargetRotation, ratio);
		}
	}

	void UpdateCameraUserInput(ref CameraTarget currentTarget)
	{
		// Horizontal drag turns the camera about Y (yaw) and vertical drag about X (pitch).
		currentTarget.rotation += new Vector3((float)touchInteraction.DragY, (float)touchInteraction.DragX, 0f);
	}

	public override void OnOpening()
	{
		base.OnOpening();

		// The drag is reset only if the camera was not driven since closing, so a quick reopen
		// keeps the current view angle.
		if (!m_hasUpdatedCameraSinceClosing)
		{
			touchInteraction.Reset();
		}

		// track entry into the hub world
		PlayerPrefs.SetInt(HasEnteredHubKey, 1);

		touchInteraction.Draggable.IsDragging = false;

		// Every subscription here is undone in OnClosing; without that, repeated openings would
		// call Begin more than once per click.
		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked += OnGoButtonClicked;

		// only show go button when the screen isn't about to update and open
		if (m_subScreenToShow == null)
		{
			// After the title, the button waits goButtonTransitionDelay (2 s by default) so it
			// appears after the camera has moved.
			Invoke("ShowGoButton", m_isTransitioningFromTitle ? goButtonTransitionDelay : 0.0f);
		}
	}

	public override void OnOpened()
	{
		base.OnOpened();

        SaveGameManager.Synchronise(false);

        // Load product list data
        ItemManager.Instance.LoadProductList();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Clearing this ends IsTransitioningFromTitleToScreen, so Back works again on the next
		// opening.
		m_subScreenToShow = null;

		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked -= OnGoButtonClicked;
		// Cancels a delayed show still pending from a quick close.
		CancelInvoke("ShowGoButton");
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();

		m_isTransitioningFromTitle = false;

		m_hasUpdatedCameraSinceClosing = false;
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override bool OnBack()
	{
		// Back is refused while a queued sub-screen has yet to open.
		if (IsTransitioningFromTitleToScreen)
		{
			return false;
		}
		Title.Show(false);
		return GUIScreenManager.PopScreen();   
	}

	void OnGoButtonClicked(GUIButton button)
	{
		Mission.Instance.Begin();
	}

	void ShowGoButton()
	{
		GUIPiece.Get<GUIPiece_CommonGoButton>().Show();
		backButtonTransition.Show();
	}
	
	public override void OnUpdate()
	{
		if(m_isTransitioningFromTitle)
		{
			// The sub-screen opens at cameraTransitionFinishedRatio (0.8) of the animation, before
			// it ends, so the two overlap.
			if (MainCamera.Instance.transitionHelper.AnimationRatio >= cameraTransitionFinishedRatio)
			{
				m_isTransitioningFromTitle = false;

				if (m_subScreenToShow != null)
				{
					if (!string.IsNullOrEmpty(m_subScreenBackgroundName))
					{
						GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(m_subScreenToShow, m_subScreenBackgroundName, false, false);
					}
					else
					{
						GUIScreenManager.PushScreen(m_subScreenToShow);
					}
					// Skips the hub checks for this frame because a new screen has just been
					// requested.
					return;
				}
			}
		}


		if (Singleton<GUIWorldHub>.Instance)
		{
			// prevent labels going invisible when camera stops moving
			Singleton<GUIWorldHub>.Instance.KeepLabelsVisible();
		}
			
		// Only one item opens per frame, in priority order: account link conflict, save conflict,
		// deep link, then gifts.
		if (!GUIScreenManager.IsBlocked)
		{
			if (GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
			{
				GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
			}
			else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
			{
				GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
			}
			else if(NotificationManager.CanOpenDeepLink())
			{
				NotificationManager.OpenNextDeepLink();
			}
			else if(GUIScreen.Get<GUIScreen_HubGift>().HasPendingRewards())
			{
				GUIScreen.Get<GUIScreen_HubGift>().ShowPendingRewards();
			}
		}
	}

	public override void OnClosingUpdate()
	{
		if (Singleton<GUIWorldHub>.Instance)
		{
			// prevent labels going invisible when camera stops moving
			Singleton<GUIWorldHub>.Instance.KeepLabelsVisible();
		}
	}
}
