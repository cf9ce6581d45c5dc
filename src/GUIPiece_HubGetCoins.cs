using UnityEngine;

public class GUIPiece_HubGetCoins : GUIPiece
{
	public Sound[] showSounds;
	public GUIButton buyButton;
	public Item_CoinPack coinPack;
	public GUIButton earnButton;
	public GUIButton cancelButton;
	
	public float buyButtonEarnOffsetX = 264f;
	public float cancelButtonEarnOffsetX = -420f;

	const string OfferZoneId = "offer_shop";

	Vector3 m_getCoinsBuyButtonInitialPos;
	Vector3 m_getCoinsCancelButtonInitialPos;

	private void OnButtonClicked(GUIButton obj)
	{
		// Ignores clicks arriving after the piece started hiding.
		if (!IsShowing) {
			return;
		}

		if (obj == buyButton) {
			var shop = GUIScreen.Get<GUIScreen_HubShop>();
			shop.SelectItem(coinPack);

			if (!shop.IsOpen) {
				GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop");
			}
		}
		else if (obj == earnButton) {
			GUIScreen.Get<GUIScreen_HubOffer>().ShowForZone(OfferZoneId);
		}
		
		// Every button, including cancel, closes the prompt.
		Hide();
	}

	protected override void OnShowing()
	{
		base.OnShowing();

		// When an offer can be shown, the earn button appears and buy/cancel shift sideways from
		// their Awake positions to make room.
		if (AdManager.CanShowAd(OfferZoneId, AdType.Offer)) {
			earnButton.gameObject.SetActive(true);
			buyButton.transform.localPosition = m_getCoinsBuyButtonInitialPos + new Vector3(buyButtonEarnOffsetX, 0);
			cancelButton.transform.localPosition = m_getCoinsCancelButtonInitialPos + new Vector3(cancelButtonEarnOffsetX, 0);
		} else {
			earnButton.gameObject.SetActive(false);
			buyButton.transform.localPosition = m_getCoinsBuyButtonInitialPos;
			cancelButton.transform.localPosition = m_getCoinsCancelButtonInitialPos;
		}

		UICamera.selectedObject = buyButton.gameObject;
		SoundManager.Instance.PlayRandomSound(showSounds, SoundGroup.UI);
	}

	
	protected override void Awake()
	{
		base.Awake();
		
		earnButton.Clicked += OnButtonClicked;
		buyButton.Clicked += OnButtonClicked;
		earnButton.Clicked += OnButtonClicked;
		cancelButton.Clicked += OnButtonClicked;

		// Base positions captured once so the offsets in OnShowing never accumulate.
		m_getCoinsBuyButtonInitialPos = buyButton.transform.localPosition;
		m_getCoinsCancelButtonInitialPos = cancelButton.transform.localPosition;
	}
}
