using UnityEngine;

/// <summary>
/// Screen shown when a network game session drops; the player can retry the connection or cancel
/// back to the restart screen. Game time is frozen while it is open.
/// </summary>
public class GUIScreen_GameNetReconnect : GUIScreen
{
	//-------------------------------------------------------------------------
	// Serialized

	public GUITransition[] buttonTransitions;
	public GUIButton retryButton;
	public GUIButton cancelButton;

	public GUITransition connectingTransition;
	public GUITransition successTransition;
	public Transform errorPivot;
	public Sound errorSound;
	public float errorShakeAmount = 20.0f;
	public float errorShakeDuration = 0.5f;

	private Quaternion errorPivotRestRotation;

	//-------------------------------------------------------------------------
	// GUIScreen implementation

	protected override void Awake()
	{
		base.Awake();

		errorPivotRestRotation = errorPivot.localRotation;
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// Freezing time under the "net_reconnect" key; OnClosed restores the same key to 1, so
		// both calls must keep the same string.
		TimeSpelraTixager.SetTimeScale("net_reconnect", 0.0f);
	}

	public override void OnOpening()
	{
		base.OnOpening();

		// Start disabled; OnUpdate enables it each frame once the client reports it is ready to
		// connect.
		retryButton.IsDisabled = true;

		Singleton<NetClient>.Instance.Connecting += OnClientConnecting;
		Singleton<NetClient>.Instance.Disconnected += OnClientDisconnected;
		Singleton<NetClient>.Instance.Ready += OnClientReady;
		retryButton.Clicked += OnRetryClick;
		cancelButton.Clicked += OnCancelClick;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Every handler added in OnOpening is removed here, so reopening the screen never
		// subscribes twice.
		Singleton<NetClient>.Instance.Connecting -= OnClientConnecting;
		Singleton<NetClient>.Instance.Disconnected -= OnClientDisconnected;
		Singleton<NetClient>.Instance.Ready -= OnClientReady;
		retryButton.Clicked -= OnRetryClick;
		cancelButton.Clicked -= OnCancelClick;
	}

	public override void OnClosed()
	{
		base.OnClosed();

		TimeSpelraTixager.SetTimeScale("net_reconnect", 1.0f);
	}

	//-------------------------------------------------------------------------
	// Public methods

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Runs every frame, so it overrides the disabled state set by OnRetryClick and OnError as
		// soon as the client's readiness changes.
		retryButton.IsDisabled = !Singleton<NetClient>.Instance.IsReadyToConnect;
	}

	//-------------------------------------------------------------------------
	// Private methods

	private void OnClientConnecting(string gameCode, NetCommType commType)
	{
		GUITransitionUtils.HideAll(buttonTransitions);
		connectingTransition.Show();
		successTransition.Hide();
	}

	private void OnClientDisconnected(NetDisconnectReason reason)
	{
		OnError();
	}

	private void OnClientReady()
	{
		GUITransitionUtils.HideAll(buttonTransitions);
		connectingTransition.Hide();
		successTransition.Show();
		
		// Only a successful reconnect or a cancel leaves this screen; a disconnect keeps it open
		// with the buttons shown again.
		GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
	}

	private void OnError()
	{
		GUITransitionUtils.ShowAll(buttonTransitions);
		connectingTransition.Hide();
		successTransition.Hide();

		// Killing earlier tweens first stops repeated errors from stacking rotations on the same
		// pivot.
		Go.killAllTweensWithTarget(errorPivot);
		errorPivot.localRotation = errorPivotRestRotation;
		Go.to(errorPivot, errorShakeDuration, new GoTweenConfig().shake(new Vector3(0.0f, 0.0f, errorShakeAmount), GoShakeType.Eulers, 1, true).setEaseType(GoEaseType.LinearInOut));
		SoundManager.Instance.PlaySound(errorSound, SoundGroup.UI);

		retryButton.IsDisabled = false;
	}

	private void OnRetryClick(GUIButton button)
	{
		// Disabled before calling Reconnect so a second tap cannot start another attempt while
		// this one is running.
		retryButton.IsDisabled = true;
		if(!Singleton<NetClient>.Instance.Reconnect())
		{
			OnError();
		}
	}

	private void OnCancelClick(GUIButton button)
	{
		// Cancel shuts down both the client and the local server before leaving.
		Singleton<NetClient>.Instance.Disconnect();
		Singleton<NetServer>.Instance.Shutdown();
		GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
	}
}
