using UnityEngine;

public class GUIPiece_HubTokenCount : GUIPiece
{
	public GUIButton button;
	public UILabel tokenCountLabel;	
	public Item defaultTokenPack;
	
	/// <summary>
	/// Last balance written to the label, compared each frame against the save data so the text is
	/// only rebuilt when the balance changes.
	/// </summary>
	private int m_tokenCount;	
	
	//=========================================================
	// METHODS
	//========================================================= 
	protected override void OnShowing()
	{
		base.OnShowing();		
	
		UpdateTokenCount();
		
		// register for button press
		button.Clicked += OnButtonClicked;
	}
		
	protected override void OnHiding()
	{
		base.OnHiding();
		
		// unregister from button press
		button.Clicked -= OnButtonClicked;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// is our token count out of date?
		if (m_tokenCount != SaveGameManager.Tokens)
		{
			UpdateTokenCount();
		}
	}
	
	private void OnButtonClicked(GUIButton button)
	{
		// get the shop instance
		GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
		
		// set the item to display
		shopScreen.SelectItem(defaultTokenPack);
		
		// if the shop screen is not already open, show it!
		if (shopScreen.IsOpen == false)
		{
			// first bring up the parent screen
			GUIScreen_HubScreenTransition transitionScreen = GUIScreen.Get<GUIScreen_HubScreenTransition>();
			// Routed through the transition screen rather than pushing the shop directly, so the
			// shop opens with the hub's animated transition.
			transitionScreen.TransitionTo(shopScreen, "shop", false, false);						
		} 
	}

	private void UpdateTokenCount()
	{
		// cache token count
		m_tokenCount = SaveGameManager.Tokens;
		
		// set widget text
		tokenCountLabel.text = m_tokenCount.ToString("N0");
	}
}
