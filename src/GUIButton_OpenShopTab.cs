public class GUIButton_OpenShopTab : GUIButton
{
	public string itemSetName;
	
	/// <summary>
	/// The tab is selected before the transition so the shop opens on it.
	/// </summary>
	public override void DoClick()
	{
		GUIScreen_HubShop screenHubShop = GUIScreen.Get<GUIScreen_HubShop>();
		screenHubShop.SelectItemSet(itemSetName);

		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screenHubShop, "shop");
	}
}
