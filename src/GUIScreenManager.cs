using UnityEngine;

/// <summary>
/// GUI screen manager.
/// </summary>
public class GUIScreenManager : MonoBehaviour, IGUINavigatable
{
	public static GUIScreenManager Instance;

	public UIRoot uiRoot;
	public UICamera uiCamera;

	public GUIScreen initialScreen;

	private GUIScreen m_transitionToScreen;
	private GUIScreen m_transitionFromScreen;

	private bool m_isTransitioning;

	private System.Collections.Generic.List<GUIScreen> m_screenStack = new System.Collections.Generic.List<GUIScreen>();

	private System.Collections.Generic.List<Bundle> m_bundlesToUnload = new System.Collections.Generic.List<Bundle>();
	private System.Collections.Generic.List<Bundle> m_bundlesToLoad = new System.Collections.Generic.List<Bundle>();

	public float touchDragThreshold = 0.3f;
	public float touchClickThreshold = 0.3f;

	[Header("Gestures")]
	public float gestureSpeed = 4.0f;
	public float gestureDistance = 0.3f;
	
	private float m_gestureStartTime;
	private Vector2 m_gestureDelta;
	private bool m_gestureDetected;

	private static bool s_allowGamepadInput;

	//=========================================================
	// PROPERTIES
	//========================================================= 
	public static bool AllowGamepadInput
	{
		get { return s_allowGamepadInput; }
		set { s_allowGamepadInput = value; }
	}

	// properties	
	public static bool IsInitialised { get { return Instance && Instance.m_screenStack.Count > 0; } }
	/// <summary>
	/// Every stack operation is refused during a screen transition or while an ad is showing.
	/// </summary>
	public static bool IsBlocked { get { return Instance.m_isTransitioning || AdManager.IsShowingAd; } }
	public static int ScreenCount { get { return Instance.m_screenStack.Count; } }
	public static GUIScreen CurrentScreen { get { return Instance.m_screenStack.Count == 0 ? null : Instance.m_screenStack[Instance.m_screenStack.Count - 1]; } }

	//=========================================================
	// METHODS - PUBLIC
	//========================================================= 
	/// <summary>
	/// Gets the screen at the specified index with zero being the current (top) screen.
	/// </summary>
	public static GUIScreen GetScreen(int index)
	{
		// Index 0 is the top; an index at or beyond ScreenCount throws.
		return Instance.m_screenStack[Instance.m_screenStack.Count - 1 - index];
	}

	/// <summary>
	/// Determines whether is the specified screen is in the screen stack or not.
	/// </summary>	
	public static bool IsScreenInStack(GUIScreen screen)
	{
		return Instance.m_screenStack.Contains(screen);
	}

	/// <summary>
	/// Pop the current top-most GUI screen.
	/// </summary>
	public static bool PopScreen()
	{
		return Instance.DoPopScreen();
	}

	/// <summary>
	/// Pop GUI screens until the specified GUI screen is on top, or the GUI screen stack is empty.
	/// </summary>
	public static bool PopToScreen(GUIScreen popToScreen)
	{
		return Instance.DoPopToScreen(popToScreen);
	}

	/// <summary>
	/// Push the specified GUI screen onto the top of the GUI screen stack.
	/// </summary>
	public static bool PushScreen(GUIScreen pushScreen)
	{
		return Instance.DoPushScreen(pushScreen);
	}

	/// <summary>
	/// Pop the top-most GUI screen, then push the specified GUI screen on to the GUI screen stack.
	/// </summary>
	public static bool PopAndPushScreen(GUIScreen pushScreen)
	{
		return Instance.DoPopAndPushScreen(pushScreen);
	}
	
	/// <summary>
	/// Pop GUI screens until the specified GUI screen is on top, then push the specified GUI screen on to the GUI screen stack.
	/// </summary>
	public static bool PopToAndPushScreen(GUIScreen popToScreen, GUIScreen pushScreen)
	{
		return Instance.DoPopToAndPushScreen(popToScreen, pushScreen);
	}

	/// <summary>
	/// Replace the current GUI screen stack with the specified GUI screen, even while a transition is in progress.
	/// </summary>
	public static bool ForceSetScreen<T>()
		where T : GUIScreen
	{
		return Instance.DoSetScreens(true, GUIScreen.Get<T>());
	}

	/// <summary>
	/// Replace the current GUI screen stack with the specified GUI screen.
	/// </summary>
	public static bool SetScreen<T>()
		where T : GUIScreen
	{
		return Instance.DoSetScreens(false, GUIScreen.Get<T>());
	}

	/// <summary>
	/// Replace the current GUI screen stack with the specified GUI screens.
	/// </summary>
	public static bool SetScreens(params GUIScreen[] screens)
	{
		return Instance.DoSetScreens(false, screens);
	}

	/// <summary>
	/// Push the GUI screen of the specified type onto the top of the GUI screen stack.
	/// </summary>
	public static bool PushScreen<T>()
		where T : GUIScreen
	{
		return Instance.DoPushScreen(GUIScreen.Get<T>());
	}

	/// <summary>
	/// Pop off all GUI screens, and push the specified screen.
	/// </summary>
	public static bool PopAllAndPushScreen(GUIScreen pushScreen)
	{
		return Instance.DoPopAllAndPushScreen(pushScreen);
	}
	
	//=========================================================
	// METHODS - PRIVATE
	//========================================================= 
	private void Transition(GUIScreen from)
	{
		StartCoroutine(DoTransition(from));
	}

	private System.Collections.IEnumerator DoTransition(GUIScreen from)
	{
		// A forced set during a transition waits for it to end, so the two never share the
		// transition's screens and bundle lists.
		while (m_isTransitioning)
		{
			yield return 0;
		}

		m_transitionFromScreen = from;
		m_transitionToScreen = CurrentScreen;
		m_isTransitioning = true;
		
		// Step 1: generate bundle load/unload lists
		
		m_bundlesToUnload.Clear();
		m_bundlesToLoad.Clear();

		if (m_transitionFromScreen)
		{
			// Diff example: from {A,B}, to {B,C} leaves load {C}, unload {A}; shared B stays
			// referenced.
			m_bundlesToUnload.AddRange(m_transitionFromScreen.bundles);
		}

		if (m_transitionToScreen)
		{
			m_bundlesToLoad.AddRange(m_transitionToScreen.bundles);

			ListUtils.RemoveAllNoAlloc(m_bundlesToLoad, b => m_bundlesToUnload.Contains(b));
			// Uses the full to-screen array because the load list was already reduced by the
			// previous line.
			ListUtils.RemoveAllNoAlloc(m_bundlesToUnload, b => ListUtils.Contains(m_transitionToScreen.bundles, b));
		}
		
		// Step 2: begin loading new bundles
		if (m_bundlesToLoad.Count > 0)
		{
			BundleManager.Instance.AddReference(m_bundlesToLoad, gameObject.name, true);
		}
		
		float transitionDuration = 0.0f;
		
		// Step 3: start hiding assets from previous screen
		if (m_transitionFromScreen)
		{
			transitionDuration = StartTransitionFrom();
			
			// When packs are released, waits for the hide animation to finish first so closing
			// content is not unloaded while still visible.
			if (m_bundlesToUnload.Count > 0)
			{
				while (transitionDuration > 0.0f)
				{
					transitionDuration -= Time.unscaledDeltaTime;
					yield return 0;
				}

				transitionDuration = 0.0f;
				
				// OnClosed runs one frame after the release so the unload is issued before the
				// screen is deactivated.
				BundleManager.Instance.RemoveReference(m_bundlesToUnload, gameObject.name, true);
				
				yield return 0;

				m_transitionFromScreen.OnClosed();
			}
		}

		// Step 4: start showing assets from current screen
		if (m_transitionToScreen)
		{
			if (m_bundlesToLoad.Count > 0)
			{
				// wait for the bundles to link
				BundleManager.Instance.ForceLink(m_bundlesToLoad);
				// One frame to let the linked packs become usable before the incoming screen
				// opens.
				yield return 0;
			}
			
			// When no packs were unloaded, the remaining hide time is kept so the show lasts at
			// least as long as the hide.
			transitionDuration = Mathf.Max(transitionDuration, StartTransitionTo());
			
			while (transitionDuration > 0.0f)
			{
				transitionDuration -= Time.unscaledDeltaTime;
				yield return 0;
			}
			
			// Without unloads the outgoing screen was not closed in step 3, so it closes here once
			// both animations are done.
			if (m_transitionFromScreen && m_bundlesToUnload.Count == 0)
			{
				m_transitionFromScreen.OnClosed();
			}

			m_transitionToScreen.OnOpened();						
		}
		// Step 5: transition completed!

		m_transitionFromScreen = null;
		m_transitionToScreen = null;
		m_isTransitioning = false;
	}

	private float StartTransitionFrom()
	{
		float maxTransitionDuration = m_transitionFromScreen.minTransitionDuration;

		m_transitionFromScreen.OnClosing();
		maxTransitionDuration = Mathf.Max(maxTransitionDuration, GUITransitionUtils.HideAll(m_transitionFromScreen.LocalTransitions));

		// Pieces shared by both screens stay visible rather than hiding and reshowing.
		var exceptPieces = m_transitionToScreen == null
			? m_transitionFromScreen.pieces
			: ListUtils.Except(m_transitionFromScreen.pieces, m_transitionToScreen.pieces);

		HidePieces(exceptPieces, ref maxTransitionDuration);

		return maxTransitionDuration;
	}

	private float StartTransitionTo()
	{
		float maxTransitionDuration = m_transitionToScreen.minTransitionDuration;

		m_transitionToScreen.OnOpening();
		maxTransitionDuration = Mathf.Max(maxTransitionDuration, GUITransitionUtils.AutoShowAll(m_transitionToScreen.LocalTransitions));

		var exceptPieces = m_transitionFromScreen == null
			? m_transitionToScreen.pieces
			: ListUtils.Except(m_transitionToScreen.pieces, m_transitionFromScreen.pieces);
		
		ShowPieces(exceptPieces, ref maxTransitionDuration);

		return maxTransitionDuration;
	}

	private void ShowPieces(System.Collections.Generic.IList<GUIPiece> pieces, ref float maxTransitionDuration)
	{
		foreach (GUIPiece piece in pieces)
		{
			// Looked up by name to act on the live piece rather than the referenced template.
			GUIPiece activePiece = GUIPiece.Find(piece.name);
			if (activePiece)
			{
				maxTransitionDuration = Mathf.Max(activePiece.Show(), maxTransitionDuration);
			}
		}
	}

	private void HidePieces(System.Collections.Generic.IList<GUIPiece> pieces, ref float maxTransitionDuration)
	{
		foreach (GUIPiece piece in pieces)
		{
			GUIPiece activePiece = GUIPiece.Find(piece.name);
			if (activePiece)
			{
				maxTransitionDuration = Mathf.Max(activePiece.Hide(), maxTransitionDuration);
			}
		}
	}
	
	//=========================================================
	// METHODS - PRIVATE
	//========================================================= 
	private bool DoPopScreen()
	{
		if (IsBlocked)
		{
			return false;
		}
		
		if (m_screenStack.Count == 0)
		{
			return true;
		}
			
		GUIScreen from = CurrentScreen;
		m_screenStack.RemoveAt(m_screenStack.Count - 1);
		
		Transition(from);

		return true;
	}

	private bool DoPopToScreen(GUIScreen popToScreen)
	{
		popToScreen = GetScreenInstance(popToScreen);

		// Already on top: succeeds with no transition, even while blocked.
		if (CurrentScreen == popToScreen)
		{
			return true;
		}

		if (IsBlocked)
		{
			return false;
		}

		// A null target pops the whole stack, ending on an empty screen.
		if (popToScreen != null)
		{
			if (m_screenStack.Count == 0)
			{
				return false;
			}

			if (popToScreen != null && !m_screenStack.Contains(popToScreen))
			{					
				return false;
			}
		}

		GUIScreen from = CurrentScreen;

		m_screenStack.RemoveAt(m_screenStack.Count - 1);
		while (CurrentScreen != popToScreen)
		{					
			m_screenStack.RemoveAt(m_screenStack.Count - 1);
		}
			
		Transition(from);

		return true;
	}

	private bool DoPushScreen(GUIScreen pushScreen)
	{
		if (!pushScreen)
		{
			return false;
		}

		pushScreen = GetScreenInstance(pushScreen);

		// Pushing the current top succeeds with no transition.
		if (pushScreen == CurrentScreen)
		{
			return true;
		}

		if (IsBlocked)
		{
			return false;
		}

		GUIScreen from = CurrentScreen;
		
		m_screenStack.Add(pushScreen);
		Transition(from);

		return true;
	}

	private bool DoPopAndPushScreen(GUIScreen pushScreen)
	{
		if (IsBlocked)
		{
			return false;
		}

		pushScreen = GetScreenInstance(pushScreen);

		// A screen can occur only once in the stack, so pushing one already below fails.
		if (m_screenStack.Contains(pushScreen))
		{
			return false;
		}

		GUIScreen from = CurrentScreen;
		
		// Throws on an empty stack, since there is no top to pop.
		m_screenStack.RemoveAt(m_screenStack.Count - 1);
		m_screenStack.Add(pushScreen);
		
		Transition(from);

		return true;
	}

	private bool DoPopToAndPushScreen(GUIScreen popToScreen, GUIScreen pushScreen)
	{
		if (IsBlocked)
		{
			return false;
		}

		popToScreen = GetScreenInstance(popToScreen);
		pushScreen = GetScreenInstance(pushScreen);

		if (!m_screenStack.Contains(popToScreen))
		{
			return false;
		}
		if (m_screenStack.Contains(pushScreen))
		{
			return false;
		}

		GUIScreen from = CurrentScreen;

		while (m_screenStack[m_screenStack.Count - 1] != popToScreen)
		{
			m_screenStack.RemoveAt(m_screenStack.Count - 1);
		}

		m_screenStack.Add(pushScreen);
		Transition(from);

		return true;
	}

	private bool DoPopAllAndPushScreen(GUIScreen pushScreen)
	{
		pushScreen = GetScreenInstance(pushScreen);

		if (CurrentScreen == pushScreen)
		{
			// Already on top: the screens below are dropped with no transition.
			while (m_screenStack.Count > 1)
			{
				m_screenStack.RemoveAt(0);
			}

			return true;
		}

		if (IsBlocked)
		{
			return false;
		}

		GUIScreen from = CurrentScreen;

		m_screenStack.Clear();
		m_screenStack.Add(pushScreen);
		
		Transition(from);

		return true;
	}

	private bool DoSetScreens(bool force, params GUIScreen[] screens)
	{
		if (screens.Length == 0)
		{
			return false;
		}

		if (IsBlocked && !force)
		{
			return false;
		}

		GUIScreen from = CurrentScreen;

		// Keeps only the current top, then inserts screens[1..] beneath it so screens[0] can
		// replace the top.
		while (m_screenStack.Count > 1)
		{
			m_screenStack.RemoveAt(0);
		}

		for (int i = 1; i < screens.Length; i ++)
		{
			m_screenStack.Insert(0, GetScreenInstance(screens[i]));
		}

		// Compared by name; when the top already matches, the new lower stack is kept and no
		// transition runs.
		if (from != null && from.name == screens[0].name)
		{
			return true;
		}

		m_screenStack.RemoveAt(m_screenStack.Count - 1);
		m_screenStack.Add(GetScreenInstance(screens[0]));

		Transition(from);

		return true;
	}

	private GUIScreen GetScreenInstance(GUIScreen screen)
	{
		if (!screen)
		{
			return null;
		}
		
		GUIScreen instance = GUIScreen.Find(screen.name);
		if (!instance)
		{
			// Template not yet live: an instance is created under the manager and named like the
			// template so later lookups by name find it.
			instance = Instantiate(screen);
			instance.name = screen.name;
			instance.transform.parent = Instance.transform;
		}
		
		return instance;
	}

	//=========================================================
	// METHODS - CALLBACKS
	//========================================================= 
	public void OnBack()
	{
		if (!IsBlocked && CurrentScreen != null)
		{
			CurrentScreen.OnBack();
		}
	}

	private void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			m_gestureStartTime = Time.time;
			m_gestureDelta = Vector2.zero;
			m_gestureDetected = false;
		}

		if (ScreenCount > 0)
		{
			CurrentScreen.OnPress(isPressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (!m_gestureDetected)
		{
			m_gestureDelta += delta;
			
			float gestureDuration = Time.time - m_gestureStartTime;
			// Skipped on the first frame of a press, where duration is zero and would divide by
			// zero.
			if (gestureDuration > 0.0f)
			{
				// work out whether it's a gesture!
				Vector3 velocity = m_gestureDelta / GUIUtils.ScreenDPI;
				float distance = velocity.magnitude;
				float speed = distance / gestureDuration;

				// A slow drag restarts measuring from now, so only a fast stretch of movement
				// counts as a swipe.
				if (speed < gestureSpeed)
				{
					// the speed of the swipe is too slow so reset the distance and speed counters
					m_gestureDelta = Vector2.zero;
					m_gestureStartTime = Time.time;
				}
				else
				{
					// see if it's measured up as a valid swipe...
					if (velocity.x > gestureDistance)
					{
						RegisterGesture(GUIGestureType.SwipeRight);
					}
					else if (velocity.x < -gestureDistance)
					{
						RegisterGesture(GUIGestureType.SwipeLeft);
					}
					else if (velocity.y > gestureDistance)
					{
						RegisterGesture(GUIGestureType.SwipeUp);
					}
					else if (velocity.y < -gestureDistance)
					{
						RegisterGesture(GUIGestureType.SwipeDown);
					}
				}
			}
		}
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)	
	{
	}

	public Transform GetTransform()
	{
		return transform;
	}

	public bool Navigate(GUINavigationDir navigationDir, bool isRepeat)
	{
		// Held directions are ignored so one press gives one gesture.
		if (isRepeat)
		{
			return false;
		}

		switch (navigationDir)
		{
		case GUINavigationDir.Left:
			RegisterGesture(GUIGestureType.SwipeLeft);
			break;
		case GUINavigationDir.Right:
			RegisterGesture(GUIGestureType.SwipeRight);
			break;
		case GUINavigationDir.Up:
			RegisterGesture(GUIGestureType.SwipeUp);
			break;
		case GUINavigationDir.Down:
			RegisterGesture(GUIGestureType.SwipeDown);
			break;
		default:
			return false;
		}

		return true;
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		for (int i = 0; i < ScreenCount; i ++)
		{
			GUIScreen screen = GetScreen(i);
			screen.OnLocationOriginChanged(offset);
		}
	}

	private void RegisterGesture(GUIGestureType gesture)
	{
		m_gestureDetected = true;

		GUIScreen currentScreen = CurrentScreen;
		if (currentScreen)
		{
			currentScreen.OnGesture(gesture);
		}
	}

	void Awake()
	{
		Instance = this;

		// Tweens run on unscaled time so menu animations keep going while the overlay has paused
		// play.
		Go.defaultUpdateType = GoUpdateType.TimeScaleIndependentUpdate;

		// Kept across scene loads so the stack and its screens persist.
		DontDestroyOnLoad(gameObject);

		if (PlatformUtils.IsGamepadEnabledByDefault())
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
		}
		else
		{
			UICamera.currentScheme = UICamera.ControlScheme.Touch;
		}

		Location.OriginChanged += OnLocationOriginChanged;
	}

	void Start()
	{
		// set the starting screen
		PushScreen(initialScreen);
		
		// setup the NGUI UICamera touch interceptor
		UICamera.fallThrough = gameObject;
		
		// setup the NGUI UICamera controller input
		uiCamera.useController = true;
	}
}
