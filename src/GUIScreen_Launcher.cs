using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIScreen_Launcher : GUIScreen
{
	public const int DefaultFramesPerSecond = 60;
	public const float DefaultFixedTimeStep = 1f / 30f;

	public GUITransition[]	transitions;
	public LauncherScene	scene;
	public GameObject		logo;
	public float			logoDisableTime = 1.8f;

	public override bool ShouldLookAtUICamera
	{
		get { return true; }
	}

	public float onlineLoginMaxDelay = 10f;

	//-------------------------------------------------------------------------
	// Log methods
	//-------------------------------------------------------------------------
	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	static void LocalLog(string format, params object[] args)
	{
		#pragma warning disable 0162	// only local debug builds use this method, so lets ignore warning
		#if UNITY_EDITOR		// show editor logs in editor only, device will pick up main log calls
		Debug.Log( string.Format( format, args ) );
		#endif
		#pragma warning restore 0162
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	private void DisableLogo()
	{
		logo.SetActive(false);
	}
	
	public override void OnOpening()
	{
		base.OnOpening();
		
		AnalyticsManager.SendEvent("launch", 
									"platform", PlatformUtils.TargetPlatform, 
									"tv", PlatformUtils.IsTV(),
									"version", AppInfo.Version);

		StartCoroutine(Process());
	}
	
	public override void OnClosing()
	{
		base.OnClosing();
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
	}
	
	private IEnumerator Process()
	{
		yield return new WaitForFrames(3);
		scene.gameObject.SetActive(true);
		scene.StartAnimating();
		
		// This is a fast stopgap for disabling logo during wipe after intro.
		Invoke("DisableLogo", logoDisableTime);
		
		while(!scene.IsDone)
		{
			yield return 0;
		}
		scene.gameObject.SetActive(false);
		
		OnlineManager.Instance.Init();
		
		float loginStartTime = Time.realtimeSinceStartup;

		while(Time.realtimeSinceStartup - loginStartTime < onlineLoginMaxDelay)
		{
			yield return 0;
			
			// Wait until the login is done, then process the first task in the queue to completion
			if(OnlineManager.Instance.IsLoggingIn || OnlineManager.Instance.LastLoginError == OnlineClient.Result.InProgress)
				continue;
			
			if(!OnlineManager.Instance.IsLoggedIn)
				break;

			// CAS-91873 - to automatically recover from login conflicts, we first check for any account conflicts where the guest has not played the tutorial.
			// When this occurs, we decide to use the other player's data since the tutorial may be skipped.
			// Because login can occur with multiple accounts, we have to wait until all accounts are in a stable state first.
			
			OnlineTask_LinkAccount linkAccountTask = OnlineManager.Instance.CurrentTask as OnlineTask_LinkAccount;
			if(linkAccountTask != null && linkAccountTask.HasConflict)
			{
				if(Mission.OverallRunCount == 0)
					linkAccountTask.ResolveConflict(OnlineTask_LinkAccount.ConflictResolution.OtherPlayer);
				else
				{
					// When the conflict cannot be resolved automatically, we need to show the prompt and allow the player to resolve it manually.
					// The prompt is shown in GUIScreenManager.Update()
					break;
				}
			}
							
			bool allAccountsReady = OnlineAccount.Instances.TrueForAll(a => !a.IsProcessing);
			if(!allAccountsReady)
				continue;
			
			OnlineTask_DownloadSaveGame downloadSaveGameTask = OnlineManager.Instance.FindTask<OnlineTask_DownloadSaveGame>();
			if(downloadSaveGameTask != null)
			{
				if(downloadSaveGameTask.HasIdConflict)
				{
					// Manual conflict resolution is needed. The prompt is shown in GUIScreenManager.Update()
					break;
				}
				else
				{
					// Paused because we don't have a progress bar supporting this yet
					continue;
				}
			}

			// Nothing blocking! Process!
			break;
		}
		
		Singleton<RankManager>.Instance.Load();
		ItemManager.Instance.Load(false);
		ItemManager.Instance.RefreshCurrentCosts();
		ItemManager.Instance.LoadProductList();
		Singleton<MissionManager>.Instance.Load();
		GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();

		// Enable main camera
		MainCamera.Instance.IsDrawingEnabled = true;
		MainCamera.Instance.IsAudioListenerEnabled = true;
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	
	protected override void Awake()
	{
		base.Awake();

		// Ensure we start without Time.timeScale being skewed
		// Useful if editor scene previously set this, as it persists between play states!
		Time.timeScale     = 1f;
		Application.targetFrameRate = DefaultFramesPerSecond;
		Time.fixedDeltaTime = DefaultFixedTimeStep;
	}

}
