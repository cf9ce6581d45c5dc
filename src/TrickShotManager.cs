using UnityEngine;
using System;

/// <summary>
/// Trick shots: photos of the run. Picking up a trick-shot collectable offers a shot, taken
/// automatically once the offer's timer runs out (or at once when the player presses the photo
/// button); the player can also take one at any time during a run. Each photo is taken on the
/// photo screen through the ScreenshotManager, is shown briefly and raises PhotoTaken.
/// </summary>
public class TrickShotManager : MonoBehaviour
{
	public static TrickShotManager Instance;

	public enum State
	{
		Hidden,
		Offering,
		Taking,
		Exiting,
	}

	/// <summary>
	/// Raised with the new screenshot id, and whether the photo came from a pickup.
	/// </summary>
	public static Action<int, bool> PhotoTaken;

	/// <summary>
	/// The category of the collectables that offer a trick shot.
	/// </summary>
	[Header("Trick shots")]
	public string pickupCategory = "trick_shot";
	/// <summary>
	/// Seconds (real time) a picked-up shot is offered before it is taken.
	/// </summary>
	public float offeringDuration = 2.0f;

	private State m_state = State.Hidden;
	private float m_offeringTimer;
	private bool m_isPickupShot;

	public State CurrentState
	{
		get { return m_state; }
	}

	/// <summary>
	/// Seconds since the current offer started.
	/// </summary>
	public float OfferingTimer
	{
		get { return m_offeringTimer; }
	}

	/// <summary>
	/// Takes a photo now. During an offer the photo counts as the picked-up shot. Ignored while a
	/// photo is being taken, and outside a running mission.
	/// </summary>
	public void TakePauseTrickShot()
	{
		if (m_state == State.Taking || !Mission.Instance || !Mission.Instance.IsRunning)
		{
			return;
		}
		TakeTrickShot(m_state == State.Offering);
	}

	private void OfferTrickShot()
	{
		m_offeringTimer = 0.0f;
		m_state = State.Offering;
		GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Show();
	}

	private void TakeTrickShot(bool isPickup)
	{
		GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Hide();
		m_isPickupShot = isPickup;
		m_state = State.Taking;
		// The photo screen holds the game still and frames the shot while it is taken.
		GUIScreenManager.PushScreen<GUIScreen_GamePhoto>();
		Singleton<ScreenshotManager>.Instance.TakeScreenshot(OnScreenshotTaken, 0.0f, null);
	}

	private void OnScreenshotTaken(int screenshotId)
	{
		if (GUIScreenManager.CurrentScreen == GUIScreen.Get<GUIScreen_GamePhoto>())
		{
			GUIScreenManager.PopScreen();
		}
		m_state = State.Exiting;
		GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().ShowPhoto(screenshotId, false);
		if (PhotoTaken != null)
		{
			PhotoTaken(screenshotId, m_isPickupShot);
		}
	}

	private void OnPlayerCollect(Player player, Collectable collectable)
	{
		if (collectable.category == pickupCategory && m_state == State.Hidden)
		{
			OfferTrickShot();
		}
	}

	/// <summary>
	/// An offer still open when the run ends is dropped.
	/// </summary>
	private void OnMissionStopped()
	{
		if (m_state == State.Offering)
		{
			GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Hide();
			m_state = State.Hidden;
		}
	}

	private void Awake()
	{
		Instance = this;
		Collectable.OnPlayerCollect += OnPlayerCollect;
		Mission.Stopped += OnMissionStopped;
	}

	private void OnDestroy()
	{
		Collectable.OnPlayerCollect -= OnPlayerCollect;
		Mission.Stopped -= OnMissionStopped;
	}

	private void Update()
	{
		switch (m_state)
		{
		case State.Offering:
			m_offeringTimer += Time.unscaledDeltaTime;
			if (m_offeringTimer >= offeringDuration)
			{
				TakeTrickShot(true);
			}
			break;
		case State.Exiting:
			// The photo screen may still be opening when the photo is done: it is closed as soon
			// as the screens take it. Done once the photo has flown away.
			if (GUIScreenManager.CurrentScreen == GUIScreen.Get<GUIScreen_GamePhoto>())
			{
				GUIScreenManager.PopScreen();
			}
			else if (!GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().IsShowing)
			{
				m_state = State.Hidden;
			}
			break;
		}
	}
}
