public class GUIButton_Language : GUIButton
{
	public string languageName = "English";

	public override void DoClick()
	{
		if(!Singleton<LocManager>.Instance.IsCurrentLanguage(languageName))
		{
			Singleton<LocManager>.Instance.SetLanguage(languageName);
		}
	}
}
