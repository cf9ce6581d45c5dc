using System;
using UnityEngine;
using InControl;

/// <summary>
/// Game screen
/// </summary>
public class GUIScreen_Game : GUIScreen {
	//================================================================================
	// Private classes
	//================================================================================
	[Serializable]
	private struct LookAheadCheck {
		public Vector2				startPos;
		public Vector2				velocity;
		public float				stepDistance;
		public RaycastHit2D[]		raycastHits;
		public int					raycastHitCount;
	}
	
	//================================================================================
	// Variables
	//================================================================================
	public Transform				multiplayerCommentatorPosition;
	public Vector2					eventCameraCentreOffset;
	public Vector2					multiplayerChallengeCameraCentreOffset;
	public Vector2					multiplayerScoresOnlyCameraCentreOffset;
	
	public GoEaseType				cameraEaseType						= GoEaseType.EaseOutQuad;
	public float					cameraEaseDuration					= 0.5f;
	public float					positionYFilter						= 4.0f;
	public float					offsetFilter						= 4.0f;
	public float					centreFilter						= 4.0f;
	public float					zoomFilter							= 4.0f;
	public float					playerChangeOffsetFilter			= 4.0f;

	/// <summary>
	/// Aspect ratios from 4:3 to 16:9 map onto zoom factors 1.0 down to 0.85, so wider screens pull
	/// the camera offset in by up to 15%.
	/// </summary>
	public FloatRange				aspectRatioRange					= new FloatRange(4.0f / 3.0f, 16.0f / 9.0f);
	public FloatRange				zoomRatioRange						= new FloatRange(1.0f, 0.85f);

	private CameraSettings			m_cameraSettings;
	private LookAheadCheck[]		m_lookAheadChecks;
	private Vector2					m_heightRayStartPos;
	private int						m_heightRaycastHitCount;
	private RaycastHit2D[]			m_heightRaycastHits					= new RaycastHit2D[1];
	private float					m_filteredHeightAboveFloor;
	/// <summary>
	/// Holds the threat distance smoothed across frames; it is reseeded directly whenever a snap is
	/// pending.
	/// </summary>
	public float				m_filteredThreatDistance;
	/// <summary>
	/// Starts true so the very first camera update copies targets outright instead of easing in
	/// from default values.
	/// </summary>
	private	bool					m_snapNextCameraUpdate				= true;
	private CameraTarget			m_cameraTarget						= new CameraTarget();
	private CameraTarget			m_filteredCameraTarget				= new CameraTarget();
	
	private CameraTargetSettings	m_groundTargetSettings				= new CameraTargetSettings();
	private CameraTargetSettings	m_airTargetSettings					= new CameraTargetSettings();
	
	private Vector3					m_playerChangeOffset;
	private CameraTarget			m_overrideCameraTarget;

	//================================================================================
	// Properties
	//================================================================================
	public override Transform CurrentCommentatorPosition {
		get {
			if(Mission.Instance.IsMultiplayer) {
				return multiplayerCommentatorPosition;
			} else {
				return base.CurrentCommentatorPosition;
			}
		}
	}
	public override bool AllowFlipCommentatorHorizontal {
		get {
			return true;
		}
	}
	public override bool AutoSelectButtons {
		get {
			return false;
		}
	}
	
	//================================================================================
	// public functions
	//================================================================================
	
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget) {
		// cache camera settings
		m_cameraSettings = Location.Instance.environmentSettings.cameraSettings;
		
		// update the distance above the ground
		UpdateHeightAboveFloor();
		
		// update filtered target
		UpdateFilteredCameraTarget(deltaTime);
		
		// update camera target look at pos if it is overriden
		if(m_overrideCameraTarget != null) {
			// An override target keeps its own settings but always follows the player's current
			// look-at position.
			m_overrideCameraTarget.pos = Player.Instance.LookAtPos;
		}
		
		// choose which target to use
		CameraTarget updateTarget = m_overrideCameraTarget != null ? m_overrideCameraTarget : m_filteredCameraTarget;
		
		// ease to target
		if(elapsedTime < cameraEaseDuration) {
			currentTarget.Copy(initialTarget);
			currentTarget.EaseTo(updateTarget, cameraEaseType, elapsedTime, cameraEaseDuration);
		} else {
			currentTarget.Copy(updateTarget);
		}
		
		return true;
	}
	
	public void SnapNextCameraUpdate() {
		m_snapNextCameraUpdate = true;
	}
	
	public void SetOverrideCameraTarget(CameraTarget overrideCameraTarget) {
		m_overrideCameraTarget = overrideCameraTarget;
	}
	
	public void AddPlayerChangeOffset(Vector3 offset) {
		// The offset is subtracted and then lerped back to zero, so a sudden player swap glides
		// the camera over instead of jumping.
		m_playerChangeOffset -= offset;
	}
	
	private void UpdateFilteredCameraTarget(float deltaTime) {
		if(Player.Instance != null) {
			// cache the player look at pos
			Vector3 playerLookAtPos = Player.Instance.LookAtPos;
			
			// update player pos
			if(m_snapNextCameraUpdate) {
				m_playerChangeOffset = Vector3.zero;
				m_cameraTarget.pos = playerLookAtPos;
			} else {
				m_playerChangeOffset = Vector3.Lerp(m_playerChangeOffset, Vector3.zero, playerChangeOffsetFilter * deltaTime);
				playerLookAtPos += m_playerChangeOffset;
				// X follows the player with no filtering; only y is smoothed. That y smoothing
				// uses Time.deltaTime, not the deltaTime passed in.
				m_cameraTarget.pos.x = playerLookAtPos.x;
				m_cameraTarget.pos.y = Mathf.Lerp(m_cameraTarget.pos.y, playerLookAtPos.y, positionYFilter * Time.deltaTime);
			}

			// calculate threat distance
			float threatDistance = m_cameraSettings.threatFarDistance;
			if(Threat.Instance != null) {
				// Distance is measured along x only and floored at 0, so a threat that is ahead of
				// the player counts as closest.
				threatDistance = Mathf.Max(0.0f, Player.Instance.transform.position.x - Threat.Instance.transform.position.x);
			}
			
			// filter threat distance
			if(m_snapNextCameraUpdate) {
				m_filteredThreatDistance = threatDistance;
			} else {
				m_filteredThreatDistance = Mathf.Lerp(m_filteredThreatDistance, threatDistance, m_cameraSettings.threatDistanceFilter * deltaTime);
			}
			
			// calculate the normalised threat distance
			float normalisedThreatDistance = Mathf.Clamp01((m_filteredThreatDistance - m_cameraSettings.threatCloseDistance) / (m_cameraSettings.threatFarDistance - m_cameraSettings.threatCloseDistance));
			
			// calculate initial ground and air target settings
			m_groundTargetSettings.Copy(m_cameraSettings.groundThreatClose);
			m_groundTargetSettings.LerpTo(m_cameraSettings.groundThreatFar, normalisedThreatDistance);
			m_airTargetSettings.Copy(m_cameraSettings.airThreatClose);
			m_airTargetSettings.LerpTo(m_cameraSettings.airThreatFar, normalisedThreatDistance);
			
			// take into account the distance to the end of the mission
			float distance = Mission.Instance.CurrentDistance;
			if(distance < m_cameraSettings.introDistanceTransition.max) {
				// The value is inverted so the intro settings weigh fully at the start and fade
				// out by introDistanceTransition.max.
				float normalisedIntroDistance = 1.0f - (float)m_cameraSettings.introDistanceTransition.GetNormalisedValue(distance);
				m_groundTargetSettings.LerpTo(m_cameraSettings.groundIntro, normalisedIntroDistance);
				m_airTargetSettings.LerpTo(m_cameraSettings.airIntro, normalisedIntroDistance);
			}
			
			// calculate the normalised height above the floor
			float normalisedHeightAboveFloor = Mathf.Clamp01((m_filteredHeightAboveFloor - m_cameraSettings.terrainHeightMin) / (m_cameraSettings.terrainHeightMax - m_cameraSettings.terrainHeightMin));
			
			// calculate target settings
			m_groundTargetSettings.LerpTo(m_airTargetSettings, normalisedHeightAboveFloor);
			
			// add custom camera offsets
			if(GUIPiece.Get<GUIPiece_GameEvent>().IsShowing) {
				m_groundTargetSettings.centre += eventCameraCentreOffset;
			} else if(GUIPiece.Get<GUIPiece_GameNetChallenge>().IsShowing) {
				m_groundTargetSettings.centre += multiplayerChallengeCameraCentreOffset;
			} else if(GUIPiece.Get<GUIPiece_GameNetPoints>().IsShowing) {
				m_groundTargetSettings.centre += multiplayerScoresOnlyCameraCentreOffset;
			}
			
			// update camera target
			m_cameraTarget.ApplySettings(m_groundTargetSettings);
		} else if(Mission.Instance.CurrentStartingMountNPC) {
			// track the mount
			m_cameraTarget.pos = Mission.Instance.CurrentStartingMountNPC.transform.position;
			Singleton<PhysicsManager>.Instance.GetGroundHeight(m_cameraTarget.pos.x, ref m_cameraTarget.pos.y);
			m_cameraTarget.pos.y += Location.Instance.spawnSettings.playerSpawnHeightOffset;
			m_groundTargetSettings.Copy(m_cameraSettings.groundThreatClose);
			m_cameraTarget.ApplySettings(m_groundTargetSettings);
		} else if(Threat.Instance) {
			// target the threat
			m_cameraTarget.pos = Threat.Instance.transform.position;
			Singleton<PhysicsManager>.Instance.GetGroundHeight(m_cameraTarget.pos.x, ref m_cameraTarget.pos.y);
			m_cameraTarget.ApplySettings(m_cameraSettings.threat);
		} else {
			// target the start of the location
			m_cameraTarget.pos = Mission.Instance.StartPos;
			
			// update camera target
			m_groundTargetSettings.Copy(m_cameraSettings.loading);
			m_cameraTarget.ApplySettings(m_groundTargetSettings);
		}
		
		// update zoom with aspect ratio
		m_cameraTarget.offset.z *= zoomRatioRange.GetValue(aspectRatioRange.GetNormalisedValue(MainCamera.Instance.GetComponent<Camera>().aspect));

		// update target z pos
		m_cameraTarget.pos.z = 0.0f;
		
		// snap the next camera update if necessary
		if(m_snapNextCameraUpdate) {
			m_filteredCameraTarget.Copy(m_cameraTarget);
			m_snapNextCameraUpdate = false;
		} else {
			// update filtered camera target
			m_filteredCameraTarget.pos = m_cameraTarget.pos;
			m_filteredCameraTarget.offset = Vector3.Lerp(m_filteredCameraTarget.offset, m_cameraTarget.offset, offsetFilter * deltaTime);
			m_filteredCameraTarget.centre = Vector2.Lerp(m_filteredCameraTarget.centre, m_cameraTarget.centre, centreFilter * deltaTime);
			m_filteredCameraTarget.zoom = Mathf.Lerp(m_filteredCameraTarget.zoom, m_cameraTarget.zoom, zoomFilter * deltaTime);
		}
	}
	
	public void UpdatePlayerInput() {
		// handle input if we have a player
		if(Player.Instance != null) {
			// handle standard jump input
			UpdateJumpInput();

			// handle trick input
			UpdateTrickInput();
			
			// handle extra input
			UpdateExtraInput();
		}
	}
	
	private void UpdateJumpInput() {
		float jumpAmount = GUICustomInput.IsJumpPressed ? 1.0f : 0.0f;
		if(Player.ReverseControls) {
			// Reverse controls flip the lift direction, so a press pushes down instead of up.
			Player.Instance.LiftInput = -jumpAmount;
		} else {
			Player.Instance.LiftInput = jumpAmount;
		}
	}
	
	private void UpdateTrickInput() {
		// Only one trick can start per frame; if several buttons go down at once, Left wins, then
		// Right, then Up.
		if(Input.GetButtonDown("Trick Left")) {
			Player.Instance.StartTrick(Player.TrickDirection.Left);
		} else if(Input.GetButtonDown("Trick Right")) {
			Player.Instance.StartTrick(Player.TrickDirection.Right);
		} else if(Input.GetButtonDown("Trick Up")) {
			Player.Instance.StartTrick(Player.TrickDirection.Up);
		} else if(Input.GetButtonDown("Trick Down")) {
			Player.Instance.StartTrick(Player.TrickDirection.Down);
		}
	}
	
	private void UpdateExtraInput() {
		// Only the controller scheme is handled here; with photos allowed, the same button never
		// reaches the power-up.
		if(UICamera.currentScheme == UICamera.ControlScheme.Controller && InputManager.ActiveDevice.Action3.WasPressed) {
			if(Mission.Instance.AllowPhotos) {
				// take trick shot photo
				TrickShotManager.Instance.TakePauseTrickShot();
			} else if(GUIPiece.Get<GUIPiece_GamePowerup>().IsShowing) {
				GUIPiece.Get<GUIPiece_GamePowerup>().UsePowerup();
			}
		}
	}

	//================================================================================
	// private functions
	//================================================================================
	
	private void UpdateHeightAboveFloor() {
		// calculate look at position at 0 z plane
		Vector3 lookAtPos = Player.Instance ? Player.Instance.LookAtPos : MainCamera.Instance.transform.position;
		lookAtPos.z = 0.0f;
		
		// initialise look ahead checks if necessary
		if(m_lookAheadChecks == null || m_lookAheadChecks.Length < m_cameraSettings.lookAheadSamples) {
			// The array is sized on first use, and sized again whenever lookAheadSamples grows
			// beyond it.
			m_lookAheadChecks = new LookAheadCheck[m_cameraSettings.lookAheadSamples];
			for(int i = 0; i < m_lookAheadChecks.Length; i++) {
				m_lookAheadChecks[i].raycastHits = new RaycastHit2D[1];
			}
		}
		
		// initialise height raycast start point
		Vector2 heightRaycastStartPoint = lookAtPos;
		
		// calculate look ahead point
		if(Player.Instance) {
			// calculate initial velocity
			Vector2 velocity = Player.Instance.Actor.Velocity;
			
			// perform look ahead test
			float stepTime = m_cameraSettings.lookAheadTime / m_cameraSettings.lookAheadSamples;
			for(int i = 0; i < m_cameraSettings.lookAheadSamples; i ++) {
				// update velocity
				velocity += Physics2D.gravity * stepTime;
				
				// cache look ahead check data
				m_lookAheadChecks[i].startPos = heightRaycastStartPoint;
				m_lookAheadChecks[i].velocity = velocity;
				m_lookAheadChecks[i].stepDistance = velocity.magnitude * stepTime;
				
				// check for terrain intersection
				m_lookAheadChecks[i].raycastHitCount = Physics2D.RaycastNonAlloc(heightRaycastStartPoint, velocity.normalized, m_lookAheadChecks[i].raycastHits, m_lookAheadChecks[i].stepDistance, m_cameraSettings.terrainHeightLayerMask);
				
				if(m_lookAheadChecks[i].raycastHitCount == 0) {
					// no terrain collision advance height ray start position
					heightRaycastStartPoint += stepTime * velocity;
				} else {
					// terrain collision found - cache terrain collision
					RaycastHit2D hit = m_lookAheadChecks[i].raycastHits[0];
					
					// update height ray start position
					heightRaycastStartPoint = hit.point + (hit.normal * m_cameraSettings.lookAheadCollisionRadius);
					
					// update velocity by reflecting off the normal
					Vector2 reflectedVelocity = GeometryUtils.RotateRight(hit.normal);
					// The velocity is turned to follow the slope tangent, flipped if needed so it
					// points downhill to the right, and it keeps its speed.
					if(Vector2.Dot(reflectedVelocity, Vector2.right) < 0.0f) {
						reflectedVelocity = -reflectedVelocity;
					}
					velocity = reflectedVelocity * velocity.magnitude;
				}
			}
		}
		
		// cache height ray start pos for debug drawing
		m_heightRayStartPos = heightRaycastStartPoint;
		
		// init height above floor to 0
		float heightAboveFloor = 0.0f;
		
		// calculate height above floor
		m_heightRaycastHitCount = Physics2D.RaycastNonAlloc(heightRaycastStartPoint, -Vector2.up, m_heightRaycastHits, float.PositiveInfinity, m_cameraSettings.terrainHeightLayerMask);
		if(m_heightRaycastHitCount > 0) {
			// The height is measured from a point between the player's y and the predicted point's
			// y, weighted by lookAheadHeightStartRatio. Negative results clamp to 0; if the ray
			// hits nothing, the height stays 0.
			heightAboveFloor = Mathf.Max(0.0f, Mathf.Lerp(lookAtPos.y, m_heightRayStartPos.y, m_cameraSettings.lookAheadHeightStartRatio) - m_heightRaycastHits[0].point.y);
		}
		
		// filter height above floor over time
		m_filteredHeightAboveFloor = Mathf.Lerp(m_filteredHeightAboveFloor, heightAboveFloor, m_cameraSettings.heightAboveFloorFilter * Time.deltaTime);
	}

	//================================================================================
	// Event Handlers
	//================================================================================

	public override void OnOpening() {
		base.OnOpening();
		
		// snap the next camera update
		m_snapNextCameraUpdate = true;
		
		//set music
		SoundManager.Instance.PlayMusic(music, false);
	}
	
	public override void OnOpened() {
		base.OnOpened();

		// cache the second chance ad here so the interstitial works
		GUIScreen.Get<GUIScreen_GameDead>().CacheSecondChanceAd();
	}
	
	public override void OnClosing() {
		base.OnClosing();
	}

	public override bool OnBack() {
		// pause the game
		Mission.Instance.Pause();
		
		// Returning true tells the caller that back was handled, so it pauses the game instead of
		// navigating away.
		return true;
	}
	
	public override void OnGesture(GUIGestureType gesture) {
		if(Player.Instance != null) {
			switch(gesture) {
				case GUIGestureType.SwipeLeft:
					Player.Instance.StartTrick(Player.TrickDirection.Left);
					break;
				case GUIGestureType.SwipeRight:
					Player.Instance.StartTrick(Player.TrickDirection.Right);
					break;
				case GUIGestureType.SwipeUp:
					Player.Instance.StartTrick(Player.TrickDirection.Up);
					break;
				case GUIGestureType.SwipeDown:
					Player.Instance.StartTrick(Player.TrickDirection.Down);
					break;
			}
		}
	}
	
	public override void OnUpdate() {
		// update player input
		UpdatePlayerInput();
	}
	
	public override void OnLocationOriginChanged(Vector3 offset) {
		base.OnLocationOriginChanged(offset);
		
		// adjust the camera targets
		m_cameraTarget.pos += offset;
		m_filteredCameraTarget.pos += offset;
	}
	
	private void OnDrawGizmosSelected () {
		// cache player instance
		Player player = Player.Instance;
		
		// if no physics manager exists or the player is dead then return
		if(!Singleton<PhysicsManager>.Instance || !player) {
			return;
		}
		
		// Assumes UpdateHeightAboveFloor has already run; until then the settings and the check
		// array are unset.
		for(int i = 0; i < m_cameraSettings.lookAheadSamples; i++) {
			if(m_lookAheadChecks[i].raycastHitCount > 0) {
				//  collision found
				Gizmos.color = Color.red;
				Gizmos.DrawLine(m_lookAheadChecks[i].startPos, m_lookAheadChecks[i].raycastHits[0].point);
			} else {
				// no collision found
				Gizmos.color = Color.yellow;
				Gizmos.DrawLine(m_lookAheadChecks[i].startPos, m_lookAheadChecks[i].startPos + m_lookAheadChecks[i].velocity.normalized * m_lookAheadChecks[i].stepDistance);
			}
		}
		
		
		if(m_heightRaycastHitCount > 0) {
			// ground found
			Gizmos.color = Color.red;
			Gizmos.DrawLine(m_heightRayStartPos, m_heightRaycastHits[0].point);
		} else {
			// no ground found
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(m_heightRayStartPos, m_heightRayStartPos + new Vector2(0.0f, -1000.0f));
		}
	}
}
