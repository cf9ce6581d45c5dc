using UnityEngine;

/// <summary>
/// Game credits screen
/// </summary>
public class GUIScreen_GameCredits : GUIScreen {

	[Header("Buttons")]
	public GUIButton			homeButton;
	public GUIButton			legalButton;
	
	[Header("Comments")]
	public CommentMessageBag	introComments;
	public CommentMessageBag	boredComments;
	
	[Header("Camera")]
	public CameraTargetSettings	cameraTargetSettings;


	public string				legalURL							= "http://game-info.example/legal?lang={0}";
	public FloatRange			timeBeforeIntroComment				= new FloatRange(2.0f, 4.0f);
	public FloatRange			timeBetweenBoredComments			= new FloatRange(30.0f, 60.0f);
	public GoEaseType			cameraEaseType						= GoEaseType.EaseOutSine;
	public float				cameraEaseDuration					= 2.0f;
	public float				threatCameraVerticalOffset			= 5.0f;
	
	
	private float				m_timeUntilIntroComment;
	private float				m_timeUntilBoredComment;
	private Vector3				m_filteredThreatTargetPos;

	//================================================================================
	// public/protected functions
	//================================================================================
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget) {
		Vector3 targetPos = currentTarget.pos;
		
		if(Player.Instance) {
			targetPos = Player.Instance.transform.position;
		} else if(Threat.Instance) {
			// update filtered threat target position
			float threatCameraFilter = 5.0f;
			m_filteredThreatTargetPos = Vector3.Lerp(m_filteredThreatTargetPos, GetThreatTargetPos(), threatCameraFilter * deltaTime);
			targetPos = m_filteredThreatTargetPos;
		}
		
		// update camera target
		currentTarget.Copy(initialTarget);
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
		
		// update position
		currentTarget.pos = MathUtils.Ease(initialTarget.pos, targetPos, cameraEaseType, elapsedTime, cameraEaseDuration);
		
		// return success
		return true;
	}
	
	public override bool UseCameraShake() {
		return false;
	}
	
	private Vector3 GetThreatTargetPos() {
		// cache threat target pos
		Vector3 threatTargetPos = Threat.Instance.GetCameraTarget();
		
		// calculate ground height
		float groundHeight = 0.0f;
		// Sampled from one unit above the target, so a target sitting on the ground still finds
		// the ground under it. The offset is added only when ground is found.
		if(Singleton<PhysicsManager>.Instance.GetGroundHeight((Vector2)(threatTargetPos + Vector3.up), ref groundHeight)) {
			threatTargetPos.y = Mathf.Max(groundHeight, threatTargetPos.y);
			threatTargetPos.y += threatCameraVerticalOffset;
		}
		
		return threatTargetPos;
	}
	
	public override void OnOpening() {
		base.OnOpening();
		
		// reset counters
		m_timeUntilIntroComment = timeBeforeIntroComment.GetRandomValue();
		// The first bored comment waits one extra interval after the intro comment; for example, 3
		// s plus 45 s gives 48 s.
		m_timeUntilBoredComment = m_timeUntilIntroComment + timeBetweenBoredComments.GetRandomValue();
		
		// update filtered threat target pos & disable camera shake
		if(Threat.Instance) {
			m_filteredThreatTargetPos = GetThreatTargetPos();
			
			if(Threat.Instance.cameraShake) {
				// Shake is switched off on the threat itself and is not turned back on when this
				// screen closes.
				Threat.Instance.cameraShake.enabled = false;
			}
		}
		
		// bind button callbacks
		homeButton.Clicked			+= OnContinueButtonClicked;
		// Both buttons share a handler; the legal button also opens the legal page.
		legalButton.Clicked			+= OnContinueButtonClicked;
	}

	public override void OnClosing() {
		base.OnClosing();
		
		// save game
		SaveGameManager.Save();
		
		// clear button callbacks
		homeButton.Clicked			-= OnContinueButtonClicked;
		legalButton.Clicked			-= OnContinueButtonClicked;
	}

	public override bool OnBack() {
		// disable custom home back buttno handling
		return false;
	}
	
	//================================================================================
	// private functions
	//================================================================================
	
	private void OnContinueButtonClicked(GUIButton button) {
		// go to restart screen and continue to main menu/badges
		GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameRestart>());
		
		if(button == legalButton) {
			// The {0} slot in legalURL takes the current I2 language code.
			Application.OpenURL(string.Format(legalURL, I2.Loc.LocalizationManager.CurrentLanguageCode));
		}
	}

	protected override void Awake() {
		base.Awake();
	}

	public override void OnUpdate() {
		base.OnUpdate();
		
		if(m_timeUntilIntroComment > 0.0f) {
			// update intro count down
			m_timeUntilIntroComment = Mathf.Max(0.0f, m_timeUntilIntroComment - Time.unscaledDeltaTime);
			if(m_timeUntilIntroComment <= 0.0f) {
				// speak intro comment
				introComments.Speak();
			}
		}
		
		// update bored count down
		m_timeUntilBoredComment = Mathf.Max(0.0f, m_timeUntilBoredComment - Time.unscaledDeltaTime);
		if(m_timeUntilBoredComment <= 0.0f) {
			boredComments.Speak();
			// After the first bored comment, later ones wait only one random interval each.
			m_timeUntilBoredComment = timeBetweenBoredComments.GetRandomValue();
		}
	}
	
}
