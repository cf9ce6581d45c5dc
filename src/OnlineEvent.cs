using System.Collections;

/// <summary>
/// A timed event announced by the server, which deep links of the form event://id point at.
/// </summary>
public class OnlineEvent
{
	public string Id { get; private set; }

	public OnlineEvent(Hashtable hashtable)
	{
		Id = HashtableUtils.GetString(hashtable, "id", string.Empty);
	}
}
