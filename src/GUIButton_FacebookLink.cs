using UnityEngine;

public class GUIButton_FacebookLink : GUIButton
{
	public string appUrl = "fb://profile/000000000000000";

	public string webUrl = "http://www.facebook.com/examplegamepage";

	public override void DoClick()
	{
		// Runs only under an Android player. The Java helper is given both the app link and the
		// web link to open.
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.altedor.shared.FacebookLink"))
		{
			androidJavaClass.CallStatic("open", new object[]
			{
				this.appUrl,
				this.webUrl
			});
		}
	}
}
