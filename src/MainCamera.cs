using UnityEngine;

using System;

/// <summary>
/// Singleton camera driver. Each LateUpdate it asks GUI screens for a target, applies shake, clamps
/// depth, then rebuilds an off-centre projection that can be mirrored on either axis.
/// </summary>
public class MainCamera : MonoBehaviour
{
	public static MainCamera Instance;

	public AudioListener audioListener;
	public CameraTransitionHelper transitionHelper;
	
	public Vector2 frustumLimits = new Vector2(1200f, 900f);
	public FloatRange frustumDistance = new FloatRange(-100f, 1500f);
	public float defaultFOV = 26.56f;
	public float maxFOV = 50f;
	public float minOffsetZ = -100f;
	public Vector3 audioListenerOffset = new Vector3(0f, 0f, -10f);
	public float flipTweenDuration = 1f;
	public GoEaseType flipTweenEaseType = GoEaseType.QuadInOut;

	[Header("Head look-at")]
	public float headLookAtOffset = -3f;
	public Camera skyCamera;

	/// <summary>
	/// Projection scale on X; 1 is normal and -1 is mirrored. Tweened by name through GoKit, so
	/// renaming it breaks the flip tweens.
	/// </summary>
	public float HPerspScale
	{
		get;
		set;
	}

	public float VPerspScale
	{
		get;
		set;
	}

	public bool FlipHorizontal
	{
		get
		{
			return m_flipHorizontal;
		}
		set
		{
			if (value != m_flipHorizontal)
			{
				m_flipHorizontal = value;

				// Kills a flip tween that is still running, so two tweens never drive HPerspScale
				// against each other.
				if (m_horizontalFlipTween != null)
				{
					m_horizontalFlipTween.destroy();
				}

				m_horizontalFlipTween = new GoTween(this, flipTweenDuration,
					new GoTweenConfig().
					floatProp("HPerspScale", value ? -1f : 1f).
					setEaseType(flipTweenEaseType));
				m_horizontalFlipTween.autoRemoveOnComplete = true;
				m_horizontalFlipTween.play();
				Go.addTween(m_horizontalFlipTween);
			}
		}
	}

	public bool FlipVertical
	{
		get
		{
			return m_flipVertical;
		}
		set
		{
			if (value != m_flipVertical)
			{
				m_flipVertical = value;

				if (m_verticalFlipTween != null)
				{
					m_verticalFlipTween.destroy();
				}

				m_verticalFlipTween = new GoTween(this, flipTweenDuration,
					new GoTweenConfig().
					floatProp("VPerspScale", value ? -1f : 1f).
					setEaseType(flipTweenEaseType));
				m_verticalFlipTween.autoRemoveOnComplete = true;
				m_verticalFlipTween.play();
				Go.addTween(m_verticalFlipTween);
			}
		}
	}

	/// <summary>
	/// A mirror on exactly one axis reverses triangle winding, so culling has to be inverted.
	/// Mirroring on both axes cancels out.
	/// </summary>
	public bool RevertBackfacing
	{
		get
		{
			return (HPerspScale < 0f) ^ (VPerspScale < 0f);
		}
	}
	
	public bool IsDrawingEnabled
	{
		get
		{
			return m_camera.enabled;
		}
		set
		{
			m_camera.enabled = value;
		}
	}
	
	public bool IsAudioListenerEnabled
	{
		get
		{
			return audioListener.enabled;
		}
		set
		{
			audioListener.enabled = value;
		}
	}

	public bool IsStationary
	{
		get
		{
			// Compares against the target position without its offset. This is true only when the
			// offset and the shake are near zero.
			return (m_target.pos - transform.position).sqrMagnitude < 0.1f;
		}
	}

	public bool EnableModelLookAt
	{
		get
		{
			return m_enableModelLookAt;
		}
		set
		{
			if (value != m_enableModelLookAt)
			{
				m_enableModelLookAt = value;

				if (!m_enableModelLookAt && ModelLookAtDisabled != null)
				{
					ModelLookAtDisabled();
				}
			}
		}
	}
	
	/// <summary>
	/// Jumps straight to the flipped state with no tween, dropping any flip tween still in flight.
	/// </summary>
	public void SnapFlipHorizontal(bool state)
	{
		if (m_horizontalFlipTween != null)
		{
			m_horizontalFlipTween.destroy();
		}

		m_flipHorizontal = state;
		HPerspScale = state ? -1f : 1f;
	}

	public Vector3 ProjectScreenLookAtPos(Vector2 screenPos)
	{
		float playerLookHeight = Vector3.Distance(Player.Instance.LookAtPos, transform.position);
		// The depth is the camera-to-head distance plus headLookAtOffset (-3 by default), so the
		// point lands slightly in front of the head.
		Vector3 screenPosUnormalized = new Vector3(screenPos.x, screenPos.y, playerLookHeight + headLookAtOffset);
		return m_camera.ScreenToWorldPoint(screenPosUnormalized);
	}

	public void SetModelLookAtFixed(Vector3 worldPos)
	{
		m_modelLookAtPos = worldPos;
		m_isModelLookAtFixed = true;
	}

	public void ClearModelLookAtFixed()
	{
		m_isModelLookAtFixed = false;
	}

	public float GetSmoothedAltitude()
	{
		Vector3 pos = transform.position;
		float height = Singleton<Terrain>.Instance.GetSmoothedHeight(pos.x);
		return pos.y - height;
	}

	public void GetMaximumWorldWidth(float posZ, out float leftWidth, out float rightWidth)
	{
		// The aspect ratio is multiplied into the tangent of the half angle. For 50 degrees and
		// aspect 1.5 that gives tan(25°) * 1.5.
		float maxFOVRad = (maxFOV * 0.5f) * Mathf.Deg2Rad;
		float distZ = posZ - minOffsetZ;
		float halfWidth = Mathf.Tan(maxFOVRad) * m_camera.aspect * distZ;
		// Floor on the left and ceil on the right keep the integer span at least as wide as the
		// real one.
		leftWidth = Mathf.Floor(halfWidth);
		rightWidth = Mathf.Ceil(halfWidth);
	}

	public float GetMaximumWorldHeight(float posZ)
	{
		float maxFOVRad = (maxFOV * 0.5f) * Mathf.Deg2Rad;
		float distZ = posZ - minOffsetZ;
		float halfWidth = Mathf.Tan(maxFOVRad) * distZ;
		return Mathf.Ceil(halfWidth);
	}
	
	public float GetFarPlaneWidth()
	{
		return Mathf.Tan((maxFOV * Mathf.Deg2Rad) * 0.5f) * m_camera.farClipPlane * 2f * m_camera.aspect;
	}

	public int GetCameraLeftPosX(float posZ)
	{
		float distZ = posZ - transform.position.z;
		// When the view is mirrored horizontally, viewport x=1 is the left edge on screen.
		return Mathf.FloorToInt(m_camera.ViewportToWorldPoint(new Vector3(FlipHorizontal ? 1 : 0, 0f, distZ)).x);
	}

	public int GetCameraRightPosX(float posZ)
	{
		float distZ = posZ - transform.position.z;
		return Mathf.CeilToInt(m_camera.ViewportToWorldPoint(new Vector3(FlipHorizontal ? 0 : 1, 0f, distZ)).x);
	}
	
	public void Snap()
	{
		m_shakeTimer = 0f;
		m_shakeMagnitude = 0f;
		m_snapNextUpdate = true;
		
		// A zero delta still runs the whole pipeline. The m_snapNextUpdate flag makes every screen
		// resolve at its final state.
		UpdateAll(0f);
	}

	public void Shake(float duration, float magnitude)
	{
		// A new shake replaces the current one only if it is stronger than what remains of the
		// current shake, for example 2 with half its time left counts as 1.
		float currentMagnitude = m_shakeMagnitude * (m_shakeTimer / m_shakeDuration);
		if (magnitude > currentMagnitude)
		{
			m_shakeTimer = m_shakeDuration = duration;
			m_shakeMagnitude = magnitude;
		}
	}
	
	/// <summary>
	/// Saves the pose so RevertFromTemporaryTarget can restore it. A second call before reverting
	/// overwrites the saved pose.
	/// </summary>
	public void SnapToTemporaryTarget(CameraTarget target)
	{
		m_temporaryTargetOldPos = transform.position;
		m_temporaryTargetOldRotation = transform.rotation;

		Vector3 pos = target.pos;
		pos += target.offset;
		transform.position = pos;
		transform.rotation = Quaternion.Euler(target.rotation);
		UpdatePerspective(target);
		UpdateModelLookAt(true);
	}
	
	public void RevertFromTemporaryTarget()
	{
		UpdatePerspective(m_target);
		transform.position = m_temporaryTargetOldPos;
		transform.rotation = m_temporaryTargetOldRotation;
	}
	
	private void UpdateShakeOffset(float deltaTime, out Vector3 shakeOffset)
	{
		shakeOffset = Vector3.zero;
		if (m_shakeTimer > 0f)
		{
			if (GUIScreenManager.CurrentScreen == null || GUIScreenManager.CurrentScreen.UseCameraShake())
			{
				// The magnitude decays linearly with the remaining time and is scaled to 60 fps.
				// The timer still runs down while a screen suppresses shake.
				float currentMagnitude = m_shakeMagnitude * (m_shakeTimer / m_shakeDuration) * deltaTime * 60f;
				shakeOffset.x = UnityEngine.Random.Range(-currentMagnitude, currentMagnitude);
				shakeOffset.y = UnityEngine.Random.Range(-currentMagnitude, currentMagnitude);
			}

			m_shakeTimer -= deltaTime;
		}
	}
	
	private void UpdateTarget(float deltaTime)
	{
		m_currentScreenElapsedTime += deltaTime;
		
		// Screens are asked in order, and the first one that returns true owns the camera. A
		// screen that is not current starts from the live target with elapsed time 0, while the
		// current screen resumes from its stored start.
		for (int i = 0; i < GUIScreenManager.ScreenCount; ++i)
		{
			GUIScreen screen = GUIScreenManager.GetScreen(i);
			float elapsedTime;

			if (screen != m_currentScreen)
			{
				elapsedTime = 0f;
				m_tempTarget.Copy(m_target);
			}
			else
			{
				elapsedTime = m_currentScreenElapsedTime;
				m_tempTarget.Copy(m_lastScreenTarget);
			}

			if (m_snapNextUpdate)
			{
				// float.MaxValue makes any eased transition finish immediately.
				elapsedTime = float.MaxValue;
			}

			bool result = screen.UpdateCameraTarget(deltaTime, elapsedTime, m_tempTarget, ref m_target);
			if (result)
			{
				if (screen != m_currentScreen)
				{
					m_currentScreen = screen;
					m_lastScreenTarget.Copy(m_tempTarget);
				}

				m_currentScreenElapsedTime = elapsedTime;
				break;
			}
		}
		
		Vector3 shakeOffset;
		UpdateShakeOffset(deltaTime, out shakeOffset);

		Vector3 absoluteOffset = m_target.pos + m_target.offset;
		Vector3 listenerRelativeOffset = absoluteOffset + audioListenerOffset;
		// The listener keeps a fixed z, so audio does not change as the camera zooms on z.
		listenerRelativeOffset.z = audioListenerOffset.z;
		audioListener.transform.position = listenerRelativeOffset;
		
		Vector3 cameraPos = m_target.pos;
		cameraPos += shakeOffset;
		cameraPos += m_target.offset;
		
		// Clamped so the camera never goes nearer than minOffsetZ. GetMaximumWorld* use the same
		// bound.
		if (cameraPos.z < minOffsetZ)
		{
			cameraPos.z = minOffsetZ;
		}
		
		Quaternion cameraRotation = Quaternion.Euler(m_target.rotation);

		transform.position = cameraPos;
		transform.rotation = cameraRotation;
		
		GetComponent<Camera>().fieldOfView = Mathf.Min(maxFOV, defaultFOV * m_target.fovScale);
	}

	private void UpdatePerspective(CameraTarget target)
	{
		float clipPlaneDistance = GetComponent<Camera>().nearClipPlane;
		float screenHeight = 2.0f * clipPlaneDistance * Mathf.Tan(GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
		float screenWidth = screenHeight * GetComponent<Camera>().aspect;
		// The centre sets the principal point. A centre of (0.5, 0.5) gives symmetric bounds, l =
		// -w/2 and r = w/2.
		float l = (screenWidth) * -target.centre.x;
		float r = (screenWidth) * (1f - target.centre.x);
		float b = (screenHeight) * -target.centre.y;
		float t = (screenHeight) * (1f - target.centre.y);
		
		GetComponent<Camera>().projectionMatrix = PerspectiveOffCenter(l, r, b, t, GetComponent<Camera>().nearClipPlane, GetComponent<Camera>().farClipPlane, HPerspScale, VPerspScale);
	}
	
	private void UpdateModelLookAt(bool snap)
	{
		if (!EnableModelLookAt)
		{
			return;
		}
		
		Camera camera = m_camera;
		// Checks CurrentScreen for null, like the shake code.
		if (GUIScreenManager.CurrentScreen != null && GUIScreenManager.CurrentScreen.ShouldLookAtUICamera)
		{
			camera = GUIScreenManager.Instance.uiCamera.cachedCamera;
		}

		if (!m_isModelLookAtFixed)
		{
			m_modelLookAtPos = camera.transform.position;
		}

		if (ModelLookAtUpdated != null)
		{
			ModelLookAtUpdated(m_modelLookAtPos, snap);
		}
	}
	
	private void UpdateAll(float deltaTime)
	{
		UpdateTarget(deltaTime);
		UpdatePerspective(m_target);
		UpdateModelLookAt(false);
		// Cleared only after the perspective update, so the snap covers the whole frame.
		m_snapNextUpdate = false;
	}
	
	private static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far, float horizontalScale, float verticalScale)
	{
		float x = (2.0f * near) / (right - left);
		float y = (2.0f * near) / (top - bottom);
		float a = (right + left) / (right - left);
		float b = (top + bottom) / (top - bottom);
		float c = -(far + near) / (far - near);
		float d = -(2.0f * far * near) / (far - near);
		float e = -1.0f;
		
		// A negative scale mirrors the clip-space axis, along with its off-centre term.
		x *= horizontalScale;
		a *= horizontalScale;
		
		y *= verticalScale;
		b *= verticalScale;
		
		Matrix4x4 m = new Matrix4x4();
		m[0, 0] = x; m[0, 1] = 0f; m[0, 2] = a; m[0, 3] = 0f;
		m[1, 0] = 0f; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0f;
		m[2, 0] = 0f; m[2, 1] = 0f; m[2, 2] = c; m[2, 3] = d;
		m[3, 0] = 0f; m[3, 1] = 0f; m[3, 2] = e; m[3, 3] = 0f;
		return m;
	}

	private void OnPreRender()
	{
		// Set just for this camera's render and reset afterwards, so other cameras still cull
		// normally.
		GL.invertCulling = RevertBackfacing;
	}

	private void OnPostRender()
	{
		GL.invertCulling = false;
	}

	private void OnLocationLoaded()
	{
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		m_shakeTimer = 0f;
		m_shakeMagnitude = 0f;
		m_snapNextUpdate = true;
	}

	/// <summary>
	/// When the world origin shifts, every cached world position has to move with it, or the next
	/// blend would jump.
	/// </summary>
	private void OnLocationOriginChanged(Vector3 offset)
	{
		transform.position += offset;
		m_target.pos += offset;
		m_lastScreenTarget.pos += offset;
		m_tempTarget.pos += offset;
		m_temporaryTargetOldPos += offset;
		m_modelLookAtPos += offset;
	}

	private void OnLocationPostOriginChanged()
	{
		Snap();
	}
	
	private void Awake()
	{
		Instance = this;

		Location.Loaded += OnLocationLoaded;
		Location.OriginChanged += OnLocationOriginChanged;
		Location.PostOriginChanged += OnLocationPostOriginChanged;

		DontDestroyOnLoad(gameObject);
		
		m_camera = GetComponent<Camera>();
		m_camera.clearFlags = CameraClearFlags.Nothing;

		HPerspScale = 1f;
		VPerspScale = 1f;
		m_enableModelLookAt = false;
		m_isModelLookAtFixed = false;
	}
	
	private void LateUpdate()
	{
		// Unscaled time, so the camera keeps moving while the game is paused.
		float deltaTime = Time.unscaledDeltaTime;
		UpdateAll(deltaTime);
	}

	private void OnDrawGizmosSelected()
	{
	}

	public delegate void ModelLookAtUpdatedDelegate(Vector3 pos, bool snap);

	public delegate void ModelLookAtDisabledDelegate();
	public static ModelLookAtUpdatedDelegate ModelLookAtUpdated;
	public static ModelLookAtDisabledDelegate ModelLookAtDisabled;
	
	private float m_shakeDuration = 1f;
	
	private Camera m_camera;
	
	private CameraTarget m_target = new CameraTarget();
	
	private float m_shakeTimer;
	private float m_shakeMagnitude;
	private bool m_snapNextUpdate;
	
	private GUIScreen m_currentScreen;
	private float m_currentScreenElapsedTime;
	private CameraTarget m_lastScreenTarget = new CameraTarget();

	private CameraTarget m_tempTarget = new CameraTarget();

	private Vector3 m_temporaryTargetOldPos;
	private Quaternion m_temporaryTargetOldRotation;

	private bool m_enableModelLookAt;
	private Vector3 m_modelLookAtPos;
	private bool m_isModelLookAtFixed;

	private bool m_flipHorizontal;
	private bool m_flipVertical;
	
	private GoTween m_horizontalFlipTween;
	private GoTween m_verticalFlipTween;
}
