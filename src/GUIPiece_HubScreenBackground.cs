using UnityEngine;
using System.Collections.Generic;
using System;

// Manages the Hub screens' background visuals.
// These are different than the Hub visuals that exist in the actual world, which require touch input.
public class GUIPiece_HubScreenBackground : GUIPiece
{
	[Serializable]
	public class Background {
		public string name;
		public GUITransition transition;
		public UIWidget screenOverlay;
		public ParticleSystem[] particles;
	}

	/// <summary>
	/// Frames to wait after re-enabling world drawing before hiding, so the world has rendered
	/// under the background.
	/// </summary>
	int HideWaitFrameCount = 3;

	public Renderer crossFadeBackground;
	public List<Background> backgrounds = new List<Background>();
	public Action<string> BackgroundShowing;
	public Action<string> BackgroundHiding;

	Background m_currentBackground;
	int m_hideDelayFrameCount;

	/// <summary>
	/// True while the delayed hide is pending or the current background's transition runs.
	/// </summary>
	public bool IsTransitioning {
		get {
			if (m_hideDelayFrameCount > 0) {
				return true;
			}
			if (m_currentBackground != null) {
				return m_currentBackground.transition.IsTransitioning;
			}
			return false;
		}
	}

	// Waits a few frames to hide since we should have put the background somewhere before starting this
	public void EnableWorldRenderingAndHide()
	{
		MainCamera.Instance.IsDrawingEnabled = true;
		m_hideDelayFrameCount = HideWaitFrameCount;
	}

	void EnableParticles(ParticleSystem particles)
	{
		particles.enableEmission = true;
	}

	void ClearParticles(ParticleSystem particles)
	{
		particles.enableEmission = false;
		particles.Clear();
	}

	public void ShowBackground(string backgroundName, bool snap)
	{
		// Unknown names fall back to the first background; an empty list would throw.
		var newBackground = backgrounds.Find(b => b.name == backgroundName);
		if (newBackground == null) {
			newBackground = backgrounds[0];
		}

		m_hideDelayFrameCount = 0;

		// Don't bother with a new background if it's the same as current
		if (newBackground != m_currentBackground) {
			if (!IsShowing) {
				Show();
			}

			// Hide the current background (if showing)
			if (m_currentBackground != null) {
				if (BackgroundHiding != null) {
					BackgroundHiding(m_currentBackground.name);
				}
				if (snap) {
					m_currentBackground.transition.SnapHide();
				}
				else {
					m_currentBackground.transition.Hide();
					// The cross-fade layer stays on during the animated swap; OnUpdate turns it
					// off once the new background is fully shown.
					crossFadeBackground.enabled = true;
				}

				ListUtils.ForEach(m_currentBackground.particles, ClearParticles);
			}

			m_currentBackground = newBackground;

			// Show the new background
			if (snap) {
				m_currentBackground.transition.SnapShow();
				// A snapped background is instantly opaque, so world drawing can stop right away.
				MainCamera.Instance.IsDrawingEnabled = false;
			}
			else {
				m_currentBackground.transition.Show();
			}

			// Show new overlay
			if (m_currentBackground.screenOverlay) {
				Go.killAllTweensWithTarget(m_currentBackground.screenOverlay);
				m_currentBackground.screenOverlay.alpha = 1f;
				m_currentBackground.screenOverlay.enabled = true;
			}

			ListUtils.ForEach(m_currentBackground.particles, EnableParticles);

			if (BackgroundShowing != null) {
				BackgroundShowing(m_currentBackground.name);
			}
		}
	}

	public void HideCurrentScreenOverlay(float duration)
	{
		if (m_currentBackground != null && m_currentBackground.screenOverlay) {
			Go.killAllTweensWithTarget(m_currentBackground.screenOverlay);
			// The overlay is disabled only when the fade completes, checked against whatever
			// background is current then.
			Go.to(m_currentBackground.screenOverlay, duration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.QuintOut).onComplete(OnHideCurrentScreenOverlayComplete));
		}
	}
	
	void OnHideCurrentScreenOverlayComplete(AbstractGoTween tween)
	{
		if (m_currentBackground != null && m_currentBackground.screenOverlay) {
			m_currentBackground.screenOverlay.enabled = false;
		}
	}
	
	public void ShowCurrentScreenOverlay(float duration)
	{
		if (m_currentBackground != null && m_currentBackground.screenOverlay) {
			m_currentBackground.screenOverlay.enabled = true;
			m_currentBackground.screenOverlay.alpha = 0f;
			Go.killAllTweensWithTarget(m_currentBackground.screenOverlay);
			Go.to(m_currentBackground.screenOverlay, duration, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.QuintOut));
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		m_hideDelayFrameCount = 0;
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		if (m_currentBackground != null) {
			ListUtils.ForEach(m_currentBackground.particles, ClearParticles);
			if (BackgroundHiding != null) {
				BackgroundHiding(m_currentBackground.name);
			}
			m_currentBackground = null;
		}

		// World drawing is always restored on hide so the world isn't left blank.
		MainCamera.Instance.IsDrawingEnabled = true;
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		
		m_currentBackground = null;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Wait for the frame count and then hide
		if (m_hideDelayFrameCount > 0) {
			if (--m_hideDelayFrameCount == 0) {
				Hide();
			}
		}
		
		// Disable the background rendering if the background is showing
		// This way it doesn't blend with the rest of the world, but stays behind the Hub UI
		else if (m_currentBackground != null && m_currentBackground.transition.IsShown) {
			MainCamera.Instance.IsDrawingEnabled = false;
			crossFadeBackground.enabled = false;
		}
	}
}
