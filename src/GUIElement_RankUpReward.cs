using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reward card that starts face down and flips to show its model.
/// </summary>
[System.Serializable]
public class GUIElement_RankUpReward : GUIElement_Base
{
	public GameObject frontContainer;
	public GameObject backContainer;
	public UIWidget background;
	public UIWidget modelNode;
	public UILabel titleLabel;
	public UILabel subtitleLabel;
	public UIWidget appearEffectNode;
	public GameObject appearEffect;
	public GUITransition appearTransition;
	public GameObject flipEffectBackground;
	public UIWidget flipEffectBackgroundNode;
	public GameObject flipEffectForeground;
	public UIWidget flipEffectForegroundNode;
	public Transform flipPivot;
	public float flipDuration = 0.35f;
	public Hover hoverNode;
	public GUIButton flipButton;
	
	private List<GameObject> m_activeEffects = new List<GameObject>();
	
	private enum State
	{
		Back,
		FlipToFrontStart,
		FlipToFrontEnd,
		Front,
	}
	
	private State m_state;
	private GUIModel m_modelInstance;
	
	private bool m_isFlipComplete;
	
	// Timer used to time the flip animation
	private float m_flipStartTime;

	
	//-----//
	// API //
	//-----//
	
	public bool IsFlipComplete
	{
		get { return m_state == State.Front; }
	}
	
	/// <summary>
	/// Starts face down with the pivot turned 180 and the appear transition hidden; call
	/// BeginAppear to show it.
	/// </summary>
	public void Setup(string title, string subtitle, GUIModel modelPrefab)
	{
		titleLabel.text = title;
		
		if (!string.IsNullOrEmpty(subtitle))
		{
			subtitleLabel.text = subtitle;
			subtitleLabel.enabled = true;
		}
		else
		{
			subtitleLabel.enabled = false;
		}
		
		if (modelPrefab)
		{
			// The model is spawned with effects off; they switch on at the flip midpoint.
			m_modelInstance = modelPrefab.Instantiate(modelNode, true);
			m_modelInstance.SetEffectsEnabled(false);
			m_modelInstance.SetLookAtEnabled(false);
		}
		
		if (hoverNode)
		{
			hoverNode.enabled = false;
			Go.killAllTweensWithTarget(hoverNode.transform);
		}
		
		flipPivot.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f));
		
		frontContainer.SetActive(false);
		backContainer.SetActive(true);
		
		// Default to back
		m_state = State.Back;
		
		// Setup appear transition
		appearTransition.SnapHide();
	}
	
	public void BeginHover()
	{
		if (hoverNode)
		{
			hoverNode.enabled = true;
			Go.killAllTweensWithTarget(hoverNode.transform);
		}
	}
	
	public void BeginAppear()
	{
		if (appearEffect && appearEffectNode)
		{
			m_activeEffects.Add(GUIUtils.Instantiate(appearEffect, appearEffectNode));
		}
		
		appearTransition.Show();
	}
	
	/// <summary>
	/// Only acts from Back, so repeat clicks during or after a flip do nothing.
	/// </summary>
	public void BeginFlip()
	{
		if (m_state == State.Back)
		{
			if (flipEffectBackground && flipEffectBackgroundNode)
			{
				m_activeEffects.Add(GUIUtils.Instantiate(flipEffectBackground, flipEffectBackgroundNode, false));
			}
			
			if (flipEffectForeground && flipEffectForegroundNode)
			{
				m_activeEffects.Add(GUIUtils.Instantiate(flipEffectForeground, flipEffectForegroundNode));
			}
			
			if (hoverNode)
			{
				hoverNode.enabled = false;
				Go.killAllTweensWithTarget(hoverNode.transform);
				// The hover node is eased back to centre over the flip time.
				Go.to(hoverNode.transform, flipDuration, new GoTweenConfig().localPosition(Vector3.zero));
			}
			
			// Setup flip animation timer
			m_flipStartTime = Time.realtimeSinceStartup;
			m_state = State.FlipToFrontStart;
		}
	}
	
	/// <summary>
	/// Quad ease-in-out on 0-1 mapped to 0-180. Ratio 0.25 gives 0.125, 22.5 degrees; 0.75 gives
	/// 0.875, 157.5 degrees.
	/// </summary>
	private static float CalculateFlipAngle(float flipRatio)
	{
		// Use a quadratic curve so the animation starts/ends slow (quad in-out)
		if (flipRatio < 0.5f)
		{
			flipRatio *= 2.0f;
			flipRatio = flipRatio * flipRatio;
			flipRatio = flipRatio * 0.5f;
		}
		else
		{
			flipRatio = 1.0f - (flipRatio - 0.5f) * 2.0f;
			flipRatio = flipRatio * flipRatio;
			flipRatio = 0.5f + (1.0f - flipRatio) * 0.5f;
		}
		
		// Convert 0-1 flip ratio into angle
		return flipRatio * 180.0f;
	}
	
	private void Update()
	{
		// Do we even need flipping?
		if (m_state == State.Back || m_state == State.Front)
		{
			return;
		}

		// Work out flip angle from 0-180
		float ratio = Mathf.Min(1.0f, (Time.realtimeSinceStartup - m_flipStartTime) / flipDuration);
		float angle = CalculateFlipAngle(ratio);
		
		switch (m_state)
		{
			case State.FlipToFrontStart:
			{
				// Are we at 90 degrees yet?
				if (angle >= 90.0f)
				{
					// Progress to next phase
					m_state = State.FlipToFrontEnd;
					
					// Show front
					frontContainer.SetActive(true);
					backContainer.SetActive(false);
					
					// Show model
					if (m_modelInstance)
					{
						m_modelInstance.transform.localRotation = Quaternion.identity;
						m_modelInstance.SetEffectsEnabled(true);
					}
					
					// Rotate backwards 90 degrees
					flipPivot.localRotation = Quaternion.Euler(0.0f, 180.0f + angle, 0.0f);
				}
				else
				{
					// Update flip pivot
					flipPivot.localRotation = Quaternion.Euler(0.0f, 180.0f + angle, 0.0f);
				}
				break;
			}
			case State.FlipToFrontEnd:
			{
				// Are we at 180 degrees yet?
				if (angle >= 180.0f)
				{
					// Animation is done, rejoin regular reward loop
					m_state = State.Front;
					
					// Rotate flip pivot to original position
					flipPivot.localRotation = Quaternion.identity;
				}
				else
				{
					// Update flip pivot
					flipPivot.localRotation = Quaternion.Euler(0.0f, 180.0f + angle, 0.0f);
				}
				break;
			}
		}
	}
	
	
	//---------//
	// Private //
	//---------//
	
	private void OnFlipButtonClicked(GUIButton button)
	{
		BeginFlip();
	}

	private void Awake()
	{
		flipButton.Clicked += OnFlipButtonClicked;
	}
	
	/// <summary>
	/// Effects go back to the pool and the model is destroyed, so disabling needs a new Setup to
	/// show a model again.
	/// </summary>
	private void OnDisable()
	{
		// Despawn all active effects
		m_activeEffects.ForEach(e => Pool.Despawn(e));
		m_activeEffects.Clear();
		
		if (m_modelInstance)
		{
			Destroy(m_modelInstance.gameObject);
			m_modelInstance = null;
		}
	}
}
