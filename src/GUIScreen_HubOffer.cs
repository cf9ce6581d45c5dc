using UnityEngine;

public class GUIScreen_HubOffer : GUIScreen
{
	[Header("Offer")]
	public float offerFinishedCloseDelay = 0.5f;

    private string m_zoneId;
	private float m_offerFinishedCloseTimer;

	/// <summary>
	/// Uses the shop screen's camera targeting, so the camera stays where the shop places it.
	/// </summary>
	public override bool UpdateCameraTarget( float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget )
	{
		return GUIScreen.Get<GUIScreen_HubShop>().UpdateCameraTarget( deltaTime, elapsedTime, initialTarget, ref currentTarget );
	}

	public void ShowForZone( string zoneId )
	{
		m_zoneId = zoneId;
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo( this, "shop" );
	}

	/// <summary>
	/// Called when the back button is pressed.
	/// Allows to override default back behavior.
	/// </summary>
	/// <returns>True if we have handles the back action, False otherwise</returns>
	public override bool OnBack()
	{
		// Returning false leaves back handling to the caller while the offer plays.
		return false;
	}
	
	/// <summary>
	/// Called before the screen is opened.
	/// </summary>
	public override void OnOpening()
	{
		// Call base
		base.OnOpening();

		// Reset on open so a countdown left from an earlier showing cannot close the screen
		// straight away.
		m_offerFinishedCloseTimer = 0f;
	}

    /// <summary>
    /// Called after the screen is opened.
    /// </summary>
    public override void OnOpened()
    {
        // Call base
        base.OnOpened();

		AdManager.ShowAd( m_zoneId, AdType.Offer, OnShowOfferFinished );
    }

    /// <summary>
	/// Called while open, after Update() has been called.
	/// </summary>
	public override void OnUpdate()
	{
		// Call base
		base.OnUpdate();

		// Zero means waiting for the ad; the countdown starts only after the finished callback,
		// whether or not the ad was shown.
		if ( m_offerFinishedCloseTimer > 0f )
		{
			// Unscaled time, so the screen still closes when the time scale is zero.
			m_offerFinishedCloseTimer -= Time.unscaledDeltaTime;
			if ( m_offerFinishedCloseTimer <= 0f )
			{
				GUIScreenManager.PopScreen();
			}
		}
	}

	private void OnShowOfferFinished( bool shown )
	{
		m_offerFinishedCloseTimer = offerFinishedCloseDelay;
	}
}
