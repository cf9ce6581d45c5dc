using System.Collections;

/// <summary>
/// One news item from the server. Whether the player has seen it is kept in the save game by the
/// item's id.
/// </summary>
public class OnlineNewsItem
{
	public string Id { get; private set; }
	public string Title { get; private set; }
	public string Body { get; private set; }
	/// <summary>
	/// Picture for the item: a web address, or res://name for one of the game's own images.
	/// </summary>
	public string ImageUrl { get; private set; }
	/// <summary>
	/// Where the item's button leads (see DeepLink.CreateFromNewsLink); empty for none.
	/// </summary>
	public string LinkUrl { get; private set; }

	public OnlineNewsItem(Hashtable hashtable)
	{
		Id = HashtableUtils.GetString(hashtable, "id", string.Empty);
		Title = HashtableUtils.GetString(hashtable, "title", string.Empty);
		Body = HashtableUtils.GetString(hashtable, "body", string.Empty);
		ImageUrl = HashtableUtils.GetString(hashtable, "image_url", string.Empty);
		LinkUrl = HashtableUtils.GetString(hashtable, "link_url", string.Empty);
	}

	public bool Viewed
	{
		get { return SaveGameManager.ViewedNewsItemIds.Contains(Id); }
	}

	public void MarkViewed()
	{
		if (!Viewed)
			SaveGameManager.MarkNewsItemViewed(Id);
	}
}
