using UnityEngine;

public class GUIScreen_HubScreenTransition : GUIScreen
{
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
        // While a change is pending, the incoming screen drives the camera. Afterwards the last
        // pushed screen keeps it, so the view holds steady until this screen closes.
        GUIScreen nextScreen = this.m_nextScreen ? this.m_nextScreen : this.m_lastScreen;

		if (nextScreen)
		{
			return nextScreen.UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
		}

		return false;
	}

	public bool TransitionTo(GUIScreen screen, string backgroundName, bool snap = false, bool preserveScreenStack = false)
	{
		if (!GUIScreenManager.IsBlocked && GUIScreenManager.CurrentScreen.name != screen.name)
		{
			// Captured before any branch overwrites m_backgroundName, so it still names the
			// backdrop of the screen being interrupted.
			this.m_poppedBackgroundName = this.m_backgroundName;

			if (snap)
			{
				if (GUIScreen.Get<GUIScreen_Title>().enableWorldHub)
				{
					// A snap builds the final stack directly and skips the animated push in
					// OnUpdate, so the pending fields are cleared here.
					GUIScreenManager.SetScreens(new GUIScreen[]
					{
						screen,
						this,
						GUIScreen.Get<GUIScreen_Hub>(),
						GUIScreen.Get<GUIScreen_Title>()
					});
				}
				else
				{
					GUIScreenManager.SetScreens(new GUIScreen[]
					{
						screen,
						this,
						GUIScreen.Get<GUIScreen_Title>()
					});
				}

				this.m_lastScreen = screen;
				this.m_poppedScreen = null;
				this.m_nextScreen = null;
				this.m_backgroundName = backgroundName;
			}
			else
			{
				this.m_nextScreen = screen;

				this.m_backgroundName = backgroundName;

				if (GUIScreenManager.IsScreenInStack(this))
				{
					this.m_poppedScreen = GUIScreenManager.CurrentScreen;

					// Saves the screen being popped off so OnUpdate can push it back once this
					// transition finishes, and that screen's background is restored from
					// m_poppedBackgroundName.
					GUIScreenManager.PopToScreen(this);
				}
				else if (preserveScreenStack)
				{
					this.m_poppedScreen = null;

					GUIScreenManager.PushScreen(this);
				}
				else if (GUIScreen.Get<GUIScreen_Title>().enableWorldHub)
				{
					this.m_poppedScreen = null;

					GUIScreenManager.SetScreens(new GUIScreen[]
					{
						this,
						GUIScreen.Get<GUIScreen_Hub>(),
						GUIScreen.Get<GUIScreen_Title>()
					});
				}
				else
				{
					this.m_poppedScreen = null;

					GUIScreenManager.SetScreens(new GUIScreen[]
					{
						this,
						GUIScreen.Get<GUIScreen_Title>()
					});
				}
			}

			GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground(backgroundName, snap);

			return true;
		}

		return false;
	}

	public override void OnOpening()
	{
		base.OnOpening();
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		GUIPiece_HubScreenBackground hubScreenBackground = GUIPiece.Get<GUIPiece_HubScreenBackground>();

		// Waits until both this screen and the backdrop have finished animating. Pushing earlier
		// would cut the animation short.
		if (!this.IsTransitioning && !hubScreenBackground.IsTransitioning)
		{
			if (!this.m_nextScreen && this.m_poppedScreen)
			{
				this.m_nextScreen = this.m_poppedScreen;

				this.m_backgroundName = this.m_poppedBackgroundName;

				this.m_poppedScreen = null;

				hubScreenBackground.ShowBackground(this.m_backgroundName, false);
			}

			if (this.m_nextScreen)
			{
				this.m_lastScreen = this.m_nextScreen;

				this.m_nextScreen = null;

				GUIScreenManager.PushScreen(this.m_lastScreen);
			}
			else
			{
				// With nothing queued, this transition screen removes itself and hands rendering
				// back to the world.
				GUIScreenManager.PopScreen();

				hubScreenBackground.EnableWorldRenderingAndHide();
			}
		}
	}

	public override void OnClosing()
	{
		base.OnClosing();
	}

    public GUIScreen m_nextScreen;

    public GUIScreen m_lastScreen;

    public GUIScreen m_poppedScreen;

    public string m_poppedBackgroundName;

    public string m_backgroundName;
}
