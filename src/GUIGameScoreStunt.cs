using System.Collections;
using UnityEngine;

public class GUIGameScoreStunt : MonoBehaviour
{
	public delegate void PointsAddedCallbackDelgate(int points, int combo);
    
    public UILabel nameText;
    public Transform nameTextScalePivot;
    public UILabel scoreText;
    public UISprite flameSprite;
    public string[] flameLevelSpriteNames;

	public float baseStartScale = 0.75f;

	public Color nameTextColour = Color.yellow;
	public float nameTextStartScale = 0.75f;

	public Color scoreTextColour = Color.white;

	public int flameSpriteNameOffset = -80;

	public int Points { get; private set; }
	public int Combo { get; private set; }
	public bool ShortAndSweet { get; set; }

	public System.Action<GUIGameScoreStunt> FinishedAnimating;

	public PointsAddedCallbackDelgate Callback { get; private set; }

	private bool m_hasMovedUp;
    private string m_stuntName;

    public void Setup(int points, int combo, string stuntName,  bool ignited, PointsAddedCallbackDelgate callback)
	{
		// Setup is called again on reused popups, so it resets scale, tweens and state left over
		// from the previous use.
		transform.localScale = Vector3.one * baseStartScale;
		
		Go.killAllTweensWithTarget(transform);

		m_hasMovedUp = false;
        Points = points;
        Combo = combo;
        ShortAndSweet = false;
        Callback = callback;

		nameText.enabled = true;
		nameText.color = nameTextColour;
		GUIUtils.SetTerm(nameText, stuntName);
        m_stuntName = stuntName;
		// position flame sprite
		float flameOffsetX = flameSpriteNameOffset - nameText.printedSize.x;
		if (MainCamera.Instance.FlipHorizontal)
		{
			flameOffsetX = -flameOffsetX;
		}

		flameSprite.transform.localPosition = new Vector3(flameOffsetX, 0.0f);

		nameTextScalePivot.localScale = Vector3.one * nameTextStartScale;
		Go.killAllTweensWithTarget(nameTextScalePivot);

		scoreText.enabled = true;
		scoreText.color = scoreTextColour;
		scoreText.text = string.Format("+{0:N0}", points);
		
        scoreText.transform.localPosition = Vector3.zero;

		if (ignited)
		{
		    FlamePowerup.Level ignitionLevel = Player.Instance != null && Player.Instance.FlamePowerup != null ? Player.Instance.FlamePowerup.IgnitionLevel : FlamePowerup.Level.None;
		    // The ignition level is 1-based here and clamped to the array, so level None (or a
		    // missing player) falls back to the first sprite.
		    flameSprite.spriteName = this.flameLevelSpriteNames[Mathf.Clamp((int)ignitionLevel - 1, 0, this.flameLevelSpriteNames.Length - 1)];
			flameSprite.enabled = true;
		}
		else
		{
			flameSprite.enabled = false;
		}
        
		m_hasMovedUp = false;

		Go.to(nameTextScalePivot, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.25f));
	}

	public void AnimateMoveUp(int spacing)
	{
		Go.to(transform, 0.4f, new GoTweenConfig().setEaseType(GoEaseType.QuintOut).localPosition(new Vector3(0, spacing), true));
		m_hasMovedUp = true;
	}

	public void AnimateAddPoints()
	{
		StartCoroutine(AnimateAddPointsInternal());
	}

	public IEnumerator AnimateAddPointsInternal()
    {
		if (m_hasMovedUp)
		{
			Go.to(transform, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.QuintOut).scale(1.0f));
		}
		else
		{
			transform.localScale = Vector3.one;
			nameTextScalePivot.localScale = Vector3.one;
			Go.killAllTweensWithTarget(nameTextScalePivot);
			Go.to(nameTextScalePivot, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.25f));
		}

		// ShortAndSweet skips the one-second hold before the fade.
		float duration = ShortAndSweet ? 0.0f : 1.0f;
		float startTime = Time.time;

		while ((Time.time - startTime) < duration)
		{
			yield return null;
		}

		Color nameTextEndColour = nameTextColour;
		nameTextEndColour.a = 0;

		Go.to(nameText, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.QuintOut).colorProp("color", nameTextEndColour));
		    
        // The combo multiplier is shown only at fade-out; for example, 500 points with combo 3
        // shows "+1,500".
        if (this.Combo > 1)
        {
            scoreText.text = string.Format("+{0:N0}", this.Points * this.Combo);
        }

		Color scoreTextEndColour = scoreTextColour;
		scoreTextEndColour.a = 0;

		Go.to(scoreText.transform, 0.4f, new GoTweenConfig().setEaseType(GoEaseType.QuintOut).localPosition(new Vector3(0, 80f), true));

		Go.to(scoreText, 0.4f, new GoTweenConfig().setEaseType(GoEaseType.QuintOut).colorProp("color", scoreTextEndColour));
       
		yield return new WaitForSeconds(0.1f);

		// The callback fires 0.1 s into the fade and FinishedAnimating fires 0.3 s later;
		// FinishedAnimating must have a subscriber or this throws.
		PointsAdded();
		  
		yield return new WaitForSeconds(0.3f);
		
		FinishedAnimating(this);
	}

	private void PointsAdded()
	{
		// Clearing the callback ensures points are reported at most once, even though OnDisable
		// calls this too.
		if (Callback != null)
		{
			Callback(Points, Combo);
			Callback = null;
		}
	}

    private void OnLanguageChanged()
    {
        GUIUtils.SetTerm(nameText, m_stuntName);
        // After a language change the name width changes, so the flame, positioned from the old
        // width, is hidden.
        if (flameSprite.enabled)
        {
            flameSprite.enabled = false;
        }
    }

	private void OnEnable()
	{
		LocManager.LanguageChanged += OnLanguageChanged;
	}

	private void OnDisable()
	{
		// Points still pending are reported when the popup is disabled early, except during
		// application quit.
		if (!GameManager.HasApplicationQuit)
		{
			PointsAdded();
		}

		nameText.enabled = false;
		scoreText.enabled = false;

		Go.killAllTweensWithTarget(transform);
		Go.killAllTweensWithTarget(nameText);
		Go.killAllTweensWithTarget(nameText.transform);
		Go.killAllTweensWithTarget(scoreText);
		Go.killAllTweensWithTarget(scoreText.transform);

		StopAllCoroutines();
		LocManager.LanguageChanged -= OnLanguageChanged;
	}
}
