using UnityEngine;

/// <summary>
/// The support screen: the player picks a category, writes a message and sends it as a support
/// ticket. Opened from a news item's support link it replies to that link's ticket instead.
/// </summary>
public class GUIScreen_HubSupport : GUIScreen
{
	public string[] categories = { "SUPPORT_CATEGORY_GENERAL" };

	public GUIElementList categoryList;
	public UIInput messageInput;
	public GUIButton sendButton;
	public UILabel statusLabel;
	public string sendingTerm = "SUPPORT_SENDING";
	public string sentTerm = "SUPPORT_SENT";

	private string m_ticketId = string.Empty;
	private string m_category;

	/// <summary>
	/// Opens the screen to reply to the ticket named by the link.
	/// </summary>
	public void ShowForLink(string data)
	{
		m_ticketId = data;
		GUIScreenManager.PushScreen(this);
	}

	public override void OnOpening()
	{
		base.OnOpening();

		m_category = categories[0];
		categoryList.ClearElements();
		foreach (string category in categories)
		{
			GUIElement_HubSupportCategory element = categoryList.AddElement<GUIElement_HubSupportCategory>();
			GUIUtils.SetTerm(element.nameLabel, category);
			element.button.Clicked = OnCategoryClicked;
			element.button.IsSelected = category == m_category;
		}
		categoryList.UpdateElementPositions();

		messageInput.value = string.Empty;
		statusLabel.text = string.Empty;
		sendButton.Clicked += OnSendClicked;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		sendButton.Clicked -= OnSendClicked;
		m_ticketId = string.Empty;
	}

	/// <summary>
	/// Back leaves the screen for the one beneath it.
	/// </summary>
	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	private void OnCategoryClicked(GUIButton button)
	{
		int index = categoryList.FindElementIndex<GUIElement_HubSupportCategory>(e => e.button == button);
		m_category = categories[index];
		categoryList.ForEachElement<GUIElement_HubSupportCategory>(e => e.button.IsSelected = e.button == button);
	}

	private void OnSendClicked(GUIButton button)
	{
		if (string.IsNullOrEmpty(messageInput.value))
		{
			return;
		}

		sendButton.IsDisabled = true;
		GUIUtils.SetTerm(statusLabel, sendingTerm);
		OnlineManager.Instance.AddTask(new OnlineTask_SubmitSupportTicket(m_ticketId, m_category, messageInput.value), OnTicketSubmitted);
	}

	private void OnTicketSubmitted(OnlineTask task)
	{
		sendButton.IsDisabled = false;
		if (task.LastResult == OnlineClient.Result.OK)
		{
			messageInput.value = string.Empty;
			GUIUtils.SetTerm(statusLabel, sentTerm);
		}
		else
		{
			GUIUtils.SetTerm(statusLabel, OnlineClient.GetDisplayErrorMessage(task.LastResult));
		}
	}
}
