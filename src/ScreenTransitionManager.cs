using System.Diagnostics;

using UnityEngine;
using System.Collections;

public class ScreenTransitionManager : Singleton<ScreenTransitionManager>
{
	public bool IsRunning
	{
		get
		{
			return m_isRunning;
		}
	}

	public bool IsReadyToFadeIn
	{
		get
		{
			if (!m_isRunning)
			{
				return true;
			}
			return GUIPiece.Get<GUIPiece_ScreenOverlay>().ReadyToHide;
		}
	}

	public void FadeOut(System.Action callback, string transitionName = "", bool snap = false)
	{
		// Once faded out, a fade that has not been released yet cannot restart. The new callback
		// fires at once, since the screen is already covered.
		if (m_isRunning && m_hasFadedOut)
		{
			if (m_isReadyToFadeIn)
			{
				StopAllCoroutines();
			}
			else
			{
				if (callback != null)
				{
					callback();
				}

				return;
			}
		}

		if (callback != null)
		{
			// Callbacks add up, and all of them fire once, when the overlay is fully shown.
			m_fadedOutCallback += callback;
		}

		m_hasFadedOut = false;
		m_isReadyToFadeIn = false;
		Singleton<ScreenTransitionManager>.Instance.StartCoroutine(FadeOutCoroutine(transitionName, snap));
	}

	public void FadeIn()
	{
		m_isReadyToFadeIn = true;
	}

	private IEnumerator FadeOutCoroutine(string transitionName, bool snap)
	{
		m_isRunning = true;
		
		GUIPiece_ScreenOverlay overlay = GUIPiece.Get<GUIPiece_ScreenOverlay>();

		if (!string.IsNullOrEmpty(transitionName))
		{
			overlay.iconLoader.TextureName = transitionName;
			overlay.iconBackgroundLoader.TextureName = transitionName + "_bg";
		}

		if (snap)
		{
			overlay.SnapShow();
		}
		else
		{
			overlay.Show();

			while (!overlay.IsShown)
			{
				yield return null;
			}
		}

		m_hasFadedOut = true;

		if (m_fadedOutCallback != null)
		{
			m_fadedOutCallback();
			m_fadedOutCallback = null;
		}

		StartCoroutine(FadeInCoroutine());
	}

	private IEnumerator FadeInCoroutine()
	{
		float waitStartTime = Time.realtimeSinceStartup;

		// Waits for FadeIn, but never for less than minWaitDuration.
		while(!m_isReadyToFadeIn || Time.realtimeSinceStartup - waitStartTime < minWaitDuration)
		{
			yield return null;
		}

		for(int i=0;i<loadFrameWaitCount;i++)
		{
			yield return null;
		}

		GUIPiece_ScreenOverlay overlay = GUIPiece.Get<GUIPiece_ScreenOverlay>();
		// Gives loading up to maxWaitDuration from the wait start, then hides the overlay
		// regardless.
		while (!overlay.ReadyToHide && Time.realtimeSinceStartup - waitStartTime < maxWaitDuration)
		{
			yield return null;
		}

		overlay.Hide();

		while (overlay.IsHiding)
		{
			yield return null;
		}

		m_isRunning = false;
	}

	[Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)
	{
	}
	
	public int loadFrameWaitCount = 6;
	public float minWaitDuration = 0.25f;
	public float maxWaitDuration = 5f;
	
	private bool m_isRunning;
	private bool m_hasFadedOut;
	private bool m_isReadyToFadeIn;
	private System.Action m_fadedOutCallback;
}
