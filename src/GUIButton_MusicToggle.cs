public class GUIButton_MusicToggle : GUIButton
{
	public UnityEngine.GameObject activeSprite;
	public UnityEngine.GameObject inactiveSprite;
	
	/// <summary>
	/// Shows music as off when no SoundManager exists.
	/// </summary>
	private void UpdateToggleThemeState()
	{
		bool toggleState = SoundManager.Instance != null ? SoundManager.Instance.MusicEnabled : false;
		
		activeSprite.SetActive(toggleState);
		inactiveSprite.SetActive(!toggleState);
	}
	
	public override void DoClick()
	{
		// Unlike the refresh, this assumes SoundManager.Instance exists.
		SoundManager.Instance.MusicEnabled = !SoundManager.Instance.MusicEnabled;
		UpdateToggleThemeState ();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Resyncs the sprites on every enable, since music may have changed elsewhere.
		UpdateToggleThemeState();
	}
}
