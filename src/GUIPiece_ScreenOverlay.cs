using System.Collections;
using UnityEngine;

/// <summary>
/// GUIPiece_ScreenOverlay Class.
/// </summary>
public class GUIPiece_ScreenOverlay : GUIPiece 
{
	[Header("Container")]
	public Transform container;
	public float containerEnterScale = 10.0f;
	public float containerEnterRotation = -90.0f;
	public float containerEnterDuration = 0.4f;
	public GoEaseType containerEnterEaseType = GoEaseType.QuintOut;
	public float containerExitScale = 10.0f;
	public float containerExitRotation = 90.0f;
	public float containerExitDelay = 0.2f;
	public float containerExitDuration = 0.5f;
	public GoEaseType containerExitEaseType = GoEaseType.QuintIn;
	public GoEaseType containerExitRotationEaseType = GoEaseType.QuintOut;

	[Header("Icon")]
	public TextureResourceLoader iconLoader;
	public TextureResourceLoader iconBackgroundLoader;
	public float iconEnterDelay = 0.0f;
	public float iconEnterDuration = 0.5f;
	public GoEaseType iconEnterEaseType = GoEaseType.QuintOut;
	public float iconExitDuration = 0.3f;
	public GoEaseType iconExitEaseType = GoEaseType.QuintIn;

	[Header("Information Label")]
	public GUITransition infoLabelTransition;
	public UILabel infoLabel;

	private bool m_snapShow;
	private bool m_hasStartedTransitionIn;
	private string m_nextInfoLabelText;
	private float m_nextInfoLabelMinDuration;
	private float m_infoLabelShowTime;

	public bool ReadyToHide
	{
		// True when no label is showing, or once the label has been visible for at least its
		// minimum duration in real time, so a pause does not stretch the wait.
		get { return !infoLabelTransition.IsShowing || Time.realtimeSinceStartup - m_infoLabelShowTime >= m_nextInfoLabelMinDuration; }
	}

	public void SetupInfoLabel(string text, float minDuration = 0.0f)
	{
		m_nextInfoLabelText = text;
		m_nextInfoLabelMinDuration = minDuration;
	}
	
	public void SnapShow()
	{
		m_snapShow = true;
		Show();
	}
	
	private IEnumerator FadeInIcon()
	{
		yield return new WaitForSeconds(iconEnterDelay);
		
		float timer = 0.0f;
		while (timer < iconEnterDuration)
		{
			// Uses unscaled time because this overlay sets the time scale to zero; scaled time
			// would stop the fade.
			iconLoader.Material.SetFloat("_Alpha", MathUtils.Ease(0.0f, 1.0f, iconEnterEaseType, timer, iconEnterDuration));
			timer += Time.unscaledDeltaTime;
			yield return 0;
		}
		
		iconLoader.Material.SetFloat("_Alpha", 1.0f);
		
		// Text queued by SetupInfoLabel is shown once and then cleared, so the next show needs a
		// fresh call.
		if (string.IsNullOrEmpty(m_nextInfoLabelText) == false)
		{
			GUIUtils.SetTerm(infoLabel, m_nextInfoLabelText);
			infoLabelTransition.Show();
			m_infoLabelShowTime = Time.realtimeSinceStartup;
			m_nextInfoLabelText = string.Empty;
		}
		
		// Play pauses only after the fade-in completes, keyed by this object's name so the hide
		// path can restore it.
		TimeSpelraTixager.SetTimeScale(name, 0.0f);
	}
	
	private IEnumerator FadeOutIcon()
	{
		float timer = 0.0f;
		while (timer < iconExitDuration)
		{
			iconLoader.Material.SetFloat("_Alpha", MathUtils.Ease(1.0f, 0.0f, iconExitEaseType, timer, iconExitDuration));
			timer += Time.unscaledDeltaTime;
			yield return 0;
		}
	
		iconLoader.Material.SetFloat("_Alpha", 0.0f);		
	}

	protected override void OnShowing()
	{
		base.OnShowing();

		// Reset so OnUpdate starts the animated entry once the icon texture has loaded.
		m_hasStartedTransitionIn = false;
		
		if (m_snapShow)
		{
			m_snapShow = false;
			// Marked as already started so OnUpdate does not replay the entry animation over the
			// snapped state.
			m_hasStartedTransitionIn = true;
			
			container.localRotation = Quaternion.identity;
			container.localScale = Vector3.one;
			iconLoader.Material.SetFloat("_Alpha", 1.0f);
			
			if (string.IsNullOrEmpty(m_nextInfoLabelText) == false)
			{
				GUIUtils.SetTerm(infoLabel, m_nextInfoLabelText);
				infoLabelTransition.SnapShow();
				m_infoLabelShowTime = Time.realtimeSinceStartup;
				m_nextInfoLabelText = string.Empty;
			}
			
			TimeSpelraTixager.SetTimeScale(name, 0.0f);
		}
		else
		{
			container.localEulerAngles = new Vector3(0.0f, 0.0f, containerEnterRotation);
			container.localScale = Vector3.one*containerEnterScale;
			iconLoader.Material.SetFloat("_Alpha", 0.0f);
		}

		// Stops any exit tweens still running from a previous hide so they do not fight the new
		// pose.
		Go.killAllTweensWithTarget(container);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Waits for the icon texture so the entry animation never plays with an empty icon.
		if (m_hasStartedTransitionIn == false && iconLoader.IsLoaded)
		{
			m_hasStartedTransitionIn = true;
			
			Go.to(container, containerEnterDuration,
				new GoTweenConfig()
				.scale(1.0f, false)
				.localRotation(Vector3.zero, false)
				.setEaseType(containerEnterEaseType));
			StartCoroutine(FadeInIcon());
		}
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		m_snapShow = false;

		Go.killAllTweensWithTarget(container);
		Go.to(container, containerExitDuration,
			new GoTweenConfig()
			.scale(containerExitScale, false)
			.setEaseType(containerExitEaseType)
			.setDelay(containerExitDelay));
		Go.to(container, containerExitDuration,
			new GoTweenConfig()
			.localRotation(new Vector3(0.0f, 0.0f, containerExitRotation), false)
			.setEaseType(containerExitRotationEaseType)
			.setDelay(containerExitDelay));

		// Stops a fade-in still in progress; otherwise it could finish later and pause play again
		// after the hide restored the time scale.
		StopAllCoroutines();
		StartCoroutine(FadeOutIcon());
		infoLabelTransition.Hide();
		
		TimeSpelraTixager.SetTimeScale(name, 1.0f);
	}

	private void OnApplicationFocus(bool isFocused)
	{
		if (isFocused && infoLabelTransition.IsShowing)
		{
			// Restarts the minimum-display timer on regaining focus, so time spent in the
			// background does not count towards it.
			m_infoLabelShowTime = Time.realtimeSinceStartup;
		}
	}
}
