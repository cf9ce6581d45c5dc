using UnityEngine;
using System;

public class GUIButton_MapEasterEgg : GUIButton
{
	public  string      onlineFlag      = "easter";
	public  string      transactionId   = "easteregg_1234";
	public  int         coins           = 25;
	public  GameObject  collectEffect;
    public  static Action Collected;

    private Vector3     m_initialTargetLocalScale;

	/// <summary>
	/// Grants coins under a fixed transaction id, saves at once, shows the increase, spawns the
	/// effect, then hides the button.
	/// </summary>
	public override void DoClick()
	{
		// The transaction id is what Awake later checks, so the bonus can be collected once per
		// save.
		SaveGameManager.AddCoins(coins, transactionId);
		SaveGameManager.Save();

		GUIPiece.Get<GUIPiece_HubCoinCount>().Show();
		GUIPiece.Get<GUIPiece_HubCoinCount>().ShowCoinIncrease(coins);

		// The local shadows the prefab field; the spawned copy takes this button's scale.
		GameObject collectEffect = (GameObject)Instantiate(this.collectEffect, transform.position, transform.rotation);
		collectEffect.transform.localScale = transform.localScale;

        // Listeners run before the button is deactivated, while it is still active.
        if (Collected != null) Collected();

		gameObject.SetActive(false);
	}

	protected override void Awake ()
	{
		base.Awake();

		// Hidden if already collected, if there is no online manager, or if the config flag is
		// off; only a live flag shows it.
		if(	(SaveGameManager.IsInstantiated && SaveGameManager.HasTransaction(transactionId)) ||
			(OnlineManager.Instance == null || OnlineManager.Instance.GetConfigFlag(onlineFlag) == false))
		{
			gameObject.SetActive(false);
		}
	}
}
