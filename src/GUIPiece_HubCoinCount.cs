using UnityEngine;
using System;

// Shows the number of coins a user has in the Hub.
public class GUIPiece_HubCoinCount : GUIPiece
{
	public GUIButton button;
	public UILabel coinCountLabel;
	public UILabel addedCoinsLabel;
	public Vector2 addedCoinsLabelOffset = new Vector2(40f, 0f);
	public Vector2 addedCoinsMoveOffset = new Vector2(0f, 50f);
	public Transform addedCoinsMoveOffsetPivot;
	public Transform addedCoinsPunchPivot;
	public Item defaultCoinPack;

	public UnityEngine.ParticleSystem coinGlowParticles;
	public UnityEngine.ParticleSystem coinRainParticles;

	public Sound outOfCoinsSound;
	public Transform outOfCoinsPunchPivot;
	public float addedCoinsPunchDuration = 0.35f;
	public float addedCoinsPunchScale = 1.2f;
	public float addedCoinsShowDuration = 2f;
	public float addedCoinsFadeOutDuration = 0.5f;
	public float coinRainTravelTime = 0.4f;
	public float coinRainCoinsPerSec = 10f;
	public float outOfCoinsPunchDuration = 0.35f;
	public float outOfCoinsPunchScale = 1.2f;
	
	public UIWidget effectWidget;
	public FXEmissionController coinCountIncreaseEffectPrefab;
	public Sound coinCountIncreaseSound;

	int m_coinCount = 0;
	float m_coinRainStartTime;
	float m_coinRainDuration;
	int m_coinRainStartCount;
	int m_coinRainCurrentCount;

	public void RainCoins(int count, float duration)
	{
		// The rain amount is added on top of saved coins and counted down, so the label counts
		// down to the saved total.
		m_coinRainStartCount = m_coinRainCurrentCount = count;
		m_coinRainStartTime = Time.realtimeSinceStartup;
		m_coinRainDuration = duration;
		UpdateCoinCount();

		coinRainParticles.enableEmission = true;
		coinGlowParticles.enableEmission = true;
	}
	
	public void ShowOutOfCoins()
	{
		SoundManager.Instance.PlaySound(outOfCoinsSound, SoundGroup.UI);
		outOfCoinsPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfCoinsPunchPivot);
		Go.to(outOfCoinsPunchPivot, outOfCoinsPunchDuration, new GoTweenConfig().scale(outOfCoinsPunchScale, false).setEaseType(GoEaseType.Punch));
	}

	public void ShowCoinIncrease(int addedCoinCount)
	{
		GUIUtils.Instantiate(coinCountIncreaseEffectPrefab, effectWidget, false, false);
		SoundManager.Instance.PlaySound(coinCountIncreaseSound, SoundGroup.UI);

		// The effect and sound play even for zero; only the label animation needs a non-zero
		// amount.
		if (addedCoinCount != 0) {
			UpdateCoinCount();

			addedCoinsLabel.text = String.Format("+{0:N0}", addedCoinCount);

			// Show the label (we set the alpha, in case it's currently playing a fade out)
			Color color = addedCoinsLabel.color;
			color.a = 1f;
			addedCoinsLabel.color = color;

			// Reset transform
			addedCoinsMoveOffsetPivot.localPosition = Vector3.zero;
			addedCoinsPunchPivot.localScale = Vector3.one;
			// Places the "+N" just right of the printed count, so it moves as the count gets
			// wider.
			addedCoinsLabel.transform.localPosition = (Vector2)coinCountLabel.transform.localPosition + new Vector2(coinCountLabel.printedSize.x, 0f) + addedCoinsLabelOffset;
			addedCoinsLabel.gameObject.SetActive(true);

			// Kill existing animations
			Go.killAllTweensWithTarget(addedCoinsMoveOffsetPivot);
			Go.killAllTweensWithTarget(addedCoinsLabel);
			Go.killAllTweensWithTarget(addedCoinsPunchPivot);;

			// Animate the "punch" (button scale up, scale back), for the + number coming in
			Go.to(addedCoinsPunchPivot, addedCoinsPunchDuration, new GoTweenConfig().scale(addedCoinsPunchScale, false).setEaseType(GoEaseType.Punch));
			
			// Animate the action text moving up and fading out
			color.a = 0f;
			GoTweenChain tween = new GoTweenChain(new GoTweenCollectionConfig().setUpdateType(GoUpdateType.LateUpdate));
			tween.append(new GoTween(addedCoinsMoveOffsetPivot, addedCoinsShowDuration, new GoTweenConfig().localPosition(addedCoinsMoveOffset, false).setEaseType(GoEaseType.Linear), null));
			tween.append(new GoTween(addedCoinsLabel, addedCoinsFadeOutDuration, new GoTweenConfig().setEaseType(GoEaseType.QuintOut).colorProp("color", color), null));
			tween.setOnCompleteHandler(t => addedCoinsLabel.gameObject.SetActive(false));
			tween.autoRemoveOnComplete = true;
			tween.play();
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();

		// Coin count
		UpdateCoinCount();
		addedCoinsLabel.gameObject.SetActive(false);

		// Kill existing animations
		Go.killAllTweensWithTarget(addedCoinsMoveOffsetPivot);
		Go.killAllTweensWithTarget(addedCoinsLabel);
		Go.killAllTweensWithTarget(addedCoinsPunchPivot);

		// Subscribed per show and removed in OnHiding so clicks are only handled while visible.
		button.Clicked += OnButtonClicked;
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		// Make sure it isn't already showing stuff
		m_coinRainCurrentCount = 0;
		outOfCoinsPunchPivot.localScale = Vector3.one;
		Go.killAllTweensWithTarget(outOfCoinsPunchPivot);

		button.Clicked -= OnButtonClicked;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Check if we are raining coins
		if (m_coinRainCurrentCount > 0) {
			float elapsedTime = Time.realtimeSinceStartup;
			
			// At the end, the rain count label may go negative, so cap it at 0
			float rainProgress = 1f - (elapsedTime - m_coinRainStartTime) / m_coinRainDuration;
			m_coinRainCurrentCount = Mathf.Max(0, Mathf.RoundToInt(rainProgress * m_coinRainStartCount));
			
			// All done raining coins
			if (m_coinRainCurrentCount <= 0) {
				coinRainParticles.enableEmission = false;
				coinGlowParticles.enableEmission = false;
			}
			
			UpdateCoinCount();
		}
		
		// Otherwise listen to changes to our local count
		else if (m_coinCount != SaveGameManager.Coins) {
			UpdateCoinCount();
		}
	}
	
	void OnButtonClicked(GUIButton button)
	{
		GUIScreen_HubShop shop = GUIScreen.Get<GUIScreen_HubShop>();
		shop.SelectItem(defaultCoinPack);
		
		if (!shop.IsOpen) {
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop");
		}
	}

	void UpdateCoinCount()
	{
		// Pending rain coins are added to the saved total.
		m_coinCount = SaveGameManager.Coins + m_coinRainCurrentCount;
		coinCountLabel.text = m_coinCount.ToString("N0");
	}
}
