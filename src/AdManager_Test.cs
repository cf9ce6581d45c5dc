using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Test AdManager for local development.
/// </summary>
public class AdManager_Test : AdManager
{
	[System.Serializable]
	public class TestReward
	{
		public string id;
		public int amount;
	}

 	/// <summary>
 	/// Configurable id; the default matches the Unity Ads facade id.
 	/// </summary>
 	public string testId = "ua";
	public List<string> excludedZoneIds = new List<string>();
	
	public bool testCanShowVideo = true;
	public float testShowVideoDuration = 3.0f;
	public bool testShowVideoError;

	public bool testCanShowPlayable = true;
	public float testShowPlayableDuration = 3.0f;
	public bool testShowPlayableError;

	public bool testCanShowOffer = true;
	public float testShowOfferDuration = 3.0f;
	public TestReward[] testRewards;
	public float testRewardDelay = 0.25f;

	/// <summary>
	/// Mirror of testCanShowVideo; Update compares the two to detect a change.
	/// </summary>
	private bool m_isVideoAvailable;

	/// <summary>
	/// Gets the identifier for this facade.
	/// </summary>
	/// <value>The identifier for this facade.</value>
	public override string Id {
		get { return testId; }
	}

	/// <summary>
	/// Called to ask the facade if an ad is available for the zone
	/// </summary>
	/// <returns><c>true</c> if this instance can show ad for zone the specified zoneId; otherwise, <c>false</c>.</returns>
	/// <param name="zoneId">Zone identifier.</param>
	protected override bool CanShowAdForZone(string zoneId, AdType adType) {
		// Excluded zones are never available, whatever the ad type.
		if (excludedZoneIds.Contains(zoneId)) {
			return false;
		}

		switch (adType) {
			case AdType.Offer: {
				return testCanShowOffer;
			}
			case AdType.Video: {
				return m_isVideoAvailable;
			}
			case AdType.Playable: {
				return testCanShowPlayable;
			}

			// ForcedInterstitial and any other type are never available here.
			default: {
				return false;
			}
		}
	}

	/// <summary>
	/// Called to ask the facade to show an ad for the zone
	/// </summary>
	protected override void DoShowAdForZone(string zoneId, AdType adType) {
		switch (adType) {
			case AdType.Offer: {
				StartCoroutine(RunShowOffer());
				break;
			}
			case AdType.Video: {
				StartCoroutine(RunShowVideo());
				break;
			}
			case AdType.Playable: {
				StartCoroutine(RunShowPlayable());
				break;
			}
		}
	}

	/// <summary>
	/// The real-time wait is unaffected by Time.timeScale. The 100 frames that follow delay the
	/// finish callback further.
	/// </summary>
	private IEnumerator RunShowVideo() {
		// Stub out the ad duration
		yield return new WaitForRealtimeSeconds(testShowVideoDuration);

		// Stub out ad silence
		for (int i = 0; i < 100; ++i) {
			yield return 0;	
		}

		HandleShowAdFinished(!testShowVideoError);
	}

	private IEnumerator RunShowPlayable() {
		// Stub out the ad duration
		yield return new WaitForRealtimeSeconds(testShowPlayableDuration);

		// Stub out ad silence
		for (int i = 0; i < 100; ++i) {
			yield return 0;	
		}

		HandleShowAdFinished(!testShowPlayableError);
	}

	private IEnumerator RunShowOffer() {
		// Stub out the ad duration
		yield return new WaitForRealtimeSeconds(testShowOfferDuration);

		// Stub out ad silence
		for (int i = 0; i < 100; ++i) {
			yield return 0;	
		}

		// Stub out some rewards
		if (testRewards.Length > 0) {
			// Rewards are scheduled first, but HandleShowAdFinished runs straight away, so they
			// arrive after the finish callback.
			Invoke("ReceiveRewards", testRewardDelay);
		}

		HandleShowAdFinished(true);
	}

	/// <summary>
	/// Each reward gets a fresh unique id, so every delivery adds separate pending rewards.
	/// </summary>
	void ReceiveRewards() {
		foreach (TestReward reward in testRewards) {
			const string prefix = "testad-";
			string transactionId = SaveGameManager.GenerateUniqueTransactionId(prefix);
			SaveGameManager.AddPendingReward(transactionId, reward.id, reward.amount, string.Empty);
		}
	}

	// Use this for initialization
	protected void Awake () {
		base.Awake();
		// Seeding the mirror here means no load event fires at startup.
		m_isVideoAvailable = testCanShowVideo;
	}

	void Update() {
		// HandleAdLoaded fires only on a false-to-true change, for example when testCanShowVideo
		// is toggled on in the inspector.
		if (testCanShowVideo != m_isVideoAvailable) {
			m_isVideoAvailable = testCanShowVideo;
			if (m_isVideoAvailable) {
				// fire an event...
				HandleAdLoaded();
			}
		}
	}
}
