using UnityEngine;

/// <summary>
/// GUI screen.
/// </summary>
public class GUIScreen : MonoBehaviour
{
	/// <summary>
	/// Content packs this screen needs; the manager loads and unloads only the difference between
	/// the outgoing and incoming screens.
	/// </summary>
	public Bundle[] bundles;
	public GUIPiece[] pieces;

	public Sound[] openSounds;

	public Sound music;
	public bool autoLowpassMusic;

	public Transform commentatorPosition;

	public float minTransitionDuration = 0.5f;

	/// <summary>
	/// Values below 1 duck world sound while the screen is open; 1 leaves it untouched.
	/// </summary>
	public float sfxDuckTarget = 1.0f;

	public bool hideCommentatorOnClose = true;

	public System.Action<GUIScreen> Opening;
	public System.Action<GUIScreen> Opened;
	public System.Action<GUIScreen> Closing;

	private GUITransition[] m_localTransitions;

	private bool m_isOpen;
	private System.DateTime m_openTime;
	private bool m_isTransitioning;

	/// <summary>
	/// Every awake screen registers here; Get and Find search this list by type or name.
	/// </summary>
	private static System.Collections.Generic.List<GUIScreen> s_screens = new System.Collections.Generic.List<GUIScreen>();

	/// <summary>
	/// The object name doubles as the key for ducking and lowpass, so OnClosing releases exactly
	/// what OnOpening applied.
	/// </summary>
	protected string AudioDuckGroupName { get { return gameObject.name; } }

	public static T Get<T>() where T : GUIScreen
	{
		return ListUtils.FindByType(s_screens, typeof(T)) as T;
	}

	public static GUIScreen Find(System.Type type)
	{
		return ListUtils.FindByType(s_screens, type);
	}

	public static GUIScreen Find(string screenName)
	{
		return ListUtils.FindByName(s_screens, screenName);
	}

	public GUITransition[] LocalTransitions
	{
		get { return m_localTransitions; }
	}

	public virtual Transform CurrentCommentatorPosition { get { return commentatorPosition; } }

	public virtual bool AllowFlipCommentatorHorizontal { get { return false; } }

	public virtual bool UseCustomWorldCamera { get { return false; } }

	public virtual bool ShouldLookAtUICamera { get { return false; } }

	public virtual bool AutoSelectButtons { get { return true; } }

	public bool IsOpen { get { return m_isOpen; } }

	public float TimeSinceOpen { get { return (float)(System.DateTime.Now - m_openTime).TotalSeconds; } }

	public bool IsTransitioning { get { return m_isTransitioning; } }

	public virtual bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		return false;
	}

	public virtual bool UseCameraShake()
	{
		return true;
	}

	public virtual bool GetCameraRotation(ref Quaternion targetRotation)
	{
		targetRotation = Quaternion.identity;
		return true;
	}

	public virtual void OnPress(bool isPressed)
	{
	}

	public virtual void OnOpening()
	{
		gameObject.SetActive(true);
		
		SoundManager.Instance.PlayRandomSound(openSounds, SoundGroup.UI);
		if (music)
		{
			SoundManager.Instance.PlayMusic(music, false);
		}
		if (sfxDuckTarget < 1.0f)
		{
			SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, sfxDuckTarget);
		}
		if (autoLowpassMusic)
		{
			SoundManager.Instance.SetMusicLowpass(gameObject.name, true);
		}
		
		m_isOpen = true;
		m_openTime = System.DateTime.Now;
		
		// Stays true until OnOpened is called when the transition finishes.
		m_isTransitioning = true;
		
		if (Opening != null)
		{
			Opening(this);
		}
	}

	public virtual void OnOpened()
	{
		m_isTransitioning = false;
		
		if (Opened != null)
		{
			Opened(this);
		}
	}

	public virtual void OnClosing()
	{		
		// Clears the selection so controller focus does not stay on a button of a closing screen.
		UICamera.selectedObject = null;
		
		m_isOpen = false;
		
		m_isTransitioning = true;

		if (hideCommentatorOnClose)
		{
			GUIPiece.Get<GUIPiece_Commentator>().Hide();
		}

		if (sfxDuckTarget < 1.0f)
		{
			// Restores full volume under the same group key that was used to duck it on opening.
			SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, 1.0f);
		}
		if (autoLowpassMusic)
		{
			SoundManager.Instance.SetMusicLowpass(gameObject.name, false);
		}
		
		if (Closing != null)
		{
			Closing(this);
		}
	}

	public virtual void OnClosed()
	{
		m_isTransitioning = false;
		
		gameObject.SetActive(false);
	}

	public virtual bool OnBack()
	{
		return false;
	}
	
	public virtual void OnGesture(GUIGestureType gesture)
	{
		GUIButton.SelectDefault();
	}

	public virtual void OnStart()
	{
	}

	public virtual void OnUpdate()
	{
	}
	
	public virtual void OnClosingUpdate()
	{
	}
	
	public virtual void OnLocationOriginChanged(Vector3 offset)
	{
	}

	protected virtual void Awake()
	{
		m_localTransitions = GetComponentsInChildren<GUITransition>(true);
		// Transitions start active so their objects exist for the manager's show and hide calls.
		ListUtils.ForEach(m_localTransitions, t => t.gameObject.SetActive(true));
		
		s_screens.Add(this);
	}

	void Start()
	{
		OnStart();

		// A screen already opened before Start must stay active; any other screen is hidden until
		// it is pushed.
		if (!m_isOpen)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (IsOpen)
		{
			if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			{
				if (AutoSelectButtons)
				{
					if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
					{
						GUIButton.SelectDefault();
					}
				}
				else
				{
					// Without auto-selection, unhandled controller input falls through to the
					// manager for gesture navigation.
					UICamera.fallThrough = GUIScreenManager.Instance.gameObject;
				}
			}
			else if (UICamera.currentScheme == UICamera.ControlScheme.Touch)
			{
				UICamera.fallThrough = GUIScreenManager.Instance.gameObject;
			}

			OnUpdate();
		}
		else if (IsTransitioning)
		{
			// While closing, only the closing update runs, letting a screen animate out after it
			// leaves the stack.
			OnClosingUpdate();
		}
	}

	public override string ToString()
	{
		return name + " (GUIScreen)";
	}
}
