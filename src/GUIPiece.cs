using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Base for on-screen pieces. Each instance registers itself in a static list for lookup by type or
/// name. Show and Hide return how long their transition takes.
/// </summary>
public class GUIPiece : MonoBehaviour
{
	#region Static accessors

	public static T Get<T>()
		where T : GUIPiece
	{
		// Only pieces whose Awake has run are in the registry.
		return ListUtils.FindByType(s_pieces, typeof(T)) as T;
	}

	public static GUIPiece Find(string pieceName)
	{
		return ListUtils.FindByName(s_pieces, pieceName);
	}

	/// <summary>
	/// Only affects pieces currently showing, because SnapHide ignores the rest.
	/// </summary>
	public static void SnapHideAll()
	{
		s_pieces.ForEach(p => p.SnapHide());
	}

	#endregion
	
	
	#region Accessors

	/// <summary>
	/// Gets a value indicating whether this <see cref="GUIPiece"/> is showing.
	/// </summary>
	/// <value><c>true</c> if is showing; otherwise, <c>false</c>.</value>
	public bool IsShowing
	{
		get { return m_pieceState == State.Showing; }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="GUIPiece"/> is done showing.
	/// </summary>
	/// <value><c>true</c> if is showing; otherwise, <c>false</c>.</value>
	public bool IsShown
	{
		// Showing starts at Show. It counts as shown only once the longest auto-show transition or
		// minShowDuration has passed.
		get { return (m_pieceState == State.Showing) && (Time.realtimeSinceStartup >= m_showEndTime); }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="GUIPiece"/> is hiding.
	/// </summary>
	/// <value><c>true</c> if is hiding; otherwise, <c>false</c>.</value>
	public bool IsHiding
	{
		get { return m_pieceState == State.Hiding; }
	}

	/// <summary>
	/// Gets the amount of time since the last transition in.
	/// </summary>
	/// <value>The time since transition in.</value>
	public float TimeSinceShow
	{
		// Measured in real time, so it keeps counting when Time.timeScale is zero.
		get { return Time.realtimeSinceStartup - m_showStartTime; }
	}
	#endregion
	
	
	#region Public methods

	/// <summary>
	/// Returns 0 if already showing. Otherwise returns the larger of minShowDuration and the
	/// longest auto-show transition.
	/// </summary>
	public float Show()
	{
		// ignore if already showing
		if(IsShowing)
		{
			return 0f;
		}

		// show gameObject
		m_pieceState = State.Showing;
		// The object is activated before its transitions are started.
		gameObject.SetActive(true);

		// default duration is our min
		float duration = minShowDuration;

		// show all local transitions
		foreach (GUITransition t in m_localTransitions)
		{
			if(t.autoShow)
			{
				float transitionDuration = t.Show();
				duration = Mathf.Max(transitionDuration, duration);
			}
		}

		// Show timing uses realtimeSinceStartup, independent of Time.timeScale.
		m_showStartTime = Time.realtimeSinceStartup;
		m_showEndTime = m_showStartTime + duration;

		// notify subclass
		OnShowing();

		// notify listeners
		if (Showing != null)
		{
			Showing();
		}

		// return our show duration
		return duration;
	}

	/// <summary>
	/// Listeners hear of a hide before OnHiding runs, the reverse of the order in Show. The object
	/// stays active until Update sees the end time pass.
	/// </summary>
	public float Hide()
	{
		// ignore if not showing
		if(!IsShowing)
		{
			return 0f;
		}

		m_pieceState = State.Hiding;

		// hide transition
		float duration = GUITransitionUtils.HideAll(m_localTransitions);
		if(duration < minHideDuration)
		{
			duration = minHideDuration;
		}

		// For example, 0.3s transitions with minHideDuration 0.5s deactivate after 0.5s.
		m_hideEndTime = Time.realtimeSinceStartup + duration;

		// notify listeners
		if(Hiding != null)
		{
			Hiding();
		}

		// notify subclass
		OnHiding();

		return duration;
	}

	/// <summary>
	/// Immediately hides the GUIPiece.
	/// </summary>
	public void SnapHide()
	{
		// Only a showing piece is snapped. One that is already hiding keeps its timed hide.
		if(!IsShowing)
		{
			return;
		}
		
		// Set to Hiding first so that OnHiding sees the same state as in a timed hide.
		m_pieceState = State.Hiding;
		
		// snap hide transitions
		GUITransitionUtils.SnapHideAll(m_localTransitions);
		
		// notify subclass
		OnHiding();
		
		gameObject.SetActive(false);
		m_pieceState = State.Hidden;
		
		// notify subclass
		OnHidden();
	}

	#endregion

	// Virtual methods ----------------------------------------------------------------
	#region GUIPiece virtual methods

	protected virtual void OnShowing()
	{}

	protected virtual void OnHiding()
	{}

	protected virtual void OnHidden()
	{}

	#endregion
	
	
	#region Member variables

	enum State
	{
		Hidden,
		Showing,
		Hiding
	}

	static List<GUIPiece> s_pieces = new List<GUIPiece>();

	#endregion

	#region Events

	public float minShowDuration;
	public float minHideDuration;
	public Action Showing;
	public Action Hiding;

	GUITransition[] m_localTransitions;
	State m_pieceState;
	float m_showStartTime;
	float m_showEndTime;
	float m_hideEndTime;
	#endregion
	
	#region MonoBehaviour methods

	/// <summary>
	/// Passing true makes GetComponentsInChildren include inactive transitions, so ones disabled in
	/// the scene are still driven.
	/// </summary>
	protected virtual void Awake()
	{
		// add to list
		s_pieces.Add(this);
		
		// get local transitions
		m_localTransitions = GetComponentsInChildren<GUITransition>(true);
		
		// activate (deactivate happens in Start(), so there's something to show already by the first draw loop)
		ListUtils.ForEach(m_localTransitions, t => t.gameObject.SetActive(true));
	}

	/// <summary>
	/// A piece shown between Awake and Start stays active.
	/// </summary>
	protected virtual void Start()
	{
		// deactivate if hidden
		if(m_pieceState == State.Hidden)
		{
			gameObject.SetActive(false);
		}
	}

	protected virtual void OnEnable()
	{}

	protected virtual void OnDisable()
	{}

	protected virtual void OnDestroy()
	{
		// remove from list
		s_pieces.Remove(this);
	}
	
	protected virtual void OnUpdate()
	{}

	void Update()
	{
		// wait for duration
		switch(m_pieceState)
		{
		case State.Hidden:
			break;

		case State.Showing:
			// OnUpdate runs only while showing, never while hiding.
			OnUpdate();
			break;

		case State.Hiding:
			// our minHideDuration supersedes our transition times
			if(Time.realtimeSinceStartup >= m_hideEndTime)
			{
				// The object is deactivated before the state becomes Hidden and OnHidden runs.
				gameObject.SetActive(false);
				
				m_pieceState = State.Hidden;
				
				// notify subclass
				OnHidden();
			}
			break;
		}
	}
	#endregion
}
