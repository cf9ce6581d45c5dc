/*
 * Runs an in-game challenge HUD with two displays: a list of every current challenge and a
 * single-challenge progress popup. SetChallenges keeps list elements and a parallel ChallengeInfo
 * list in step with a new set, and ShowForGame and ShowForPause choose between displays. Each
 * OnUpdate flags challenges whose completion ratio changed, then advances a state machine that
 * shows the list once and then shows flagged challenges one at a time. While either display is up,
 * the coin-count piece's auto show is blocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIPiece_GameChallengeList : GUIPiece
{
	#region Member classes
	/// <summary>
	/// lastCompletionRatio is compared each update to detect progress; shouldShow queues the entry
	/// for the popup until UpdateShowingProgress consumes it.
	/// </summary>
	private class ChallengeInfo
	{
		public Challenge challenge;
		public float lastCompletionRatio;
		public bool shouldShow;
	}
	#endregion
	
	
	#region UI Variables (Inspector)

	[Header("Challenge list")]
	public GUIElementList list;
	public UIWidget listWindow;
	public GUITransition listTransition;
	public GUITransition pauseTransition;
	
	public int listWindowHeightPadding = 75;
	public float listShowDuration = 4f;

	[Header("Challenge progress")]
	public GUIElement_GameChallenge progress;
	public GUITransition progressTransition;
	
	public float progressShowDuration = 2f;

	#endregion
	
	
	/// <summary>
	/// An empty set clears everything; otherwise stale entries leave both lists, new ones are
	/// appended and kept ones retain their info. The window height is padding plus count times
	/// element spacing, e.g. 75 + 3 × 40 = 195. A false autoShow marks the list as already shown.
	/// </summary>
	public void SetChallenges(List<Challenge> challenges, bool autoShow)
	{
		if(challenges.Count == 0)
		{
			// clear list
			list.ClearElements();
			m_challengeInfoList.Clear();
		}
		else
		{
			// remove old challenges
			for(int i = 0 ; i < list.ElementCount ; )
			{
				GUIElement_GameChallenge element = list.GetElementAt<GUIElement_GameChallenge>(i);
				if(!element.Challenge || !challenges.Contains(element.Challenge))
				{
					list.RemoveElementAt(i);
				}
				else
				{
					++i;
				}
			}
			for(int i = 0 ; i < m_challengeInfoList.Count ; )
			{
				ChallengeInfo info = m_challengeInfoList[i];
				if(!info.challenge || !challenges.Contains(info.challenge))
				{
					m_challengeInfoList.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}

			// add new challenges
			for(int i = 0 ; i < challenges.Count ; ++i)
			{
				// Presence is checked in the info list; new infos start from the current ratio so
				// existing progress doesn't raise a popup.
				Challenge challenge = challenges[i];

				// check if its present
				if(m_challengeInfoList.Find(ci => ci.challenge == challenge) == null)
				{
					// add new list element
					GUIElement_GameChallenge element = list.AddElement<GUIElement_GameChallenge>();
					element.Challenge = challenge;
					
					// add new info
					m_challengeInfoList.Add(new ChallengeInfo(){
						challenge = challenge,
						lastCompletionRatio = challenge.CompletionRatio,
						shouldShow = false
					});
				}
			}
			
			// update positions
			list.UpdateElementPositions();
			
			// update window height
			listWindow.height = listWindowHeightPadding + list.ElementCount * (int)list.elementOffset.y;
		}
		
		// default hidden
		m_hasShownList = !autoShow;
		// Back to Hidden so the next update decides between opening the list and showing progress.
		m_showingChallengeInfo = null;
		m_stateMachine.SetState(State.Hidden, force: false);
	}
	
	/// <summary>
	/// Opens only when there are challenges; if already open, a visible list is dismissed so
	/// progress popups can run. The pause overlay hides in both cases.
	/// </summary>
	public void ShowForGame()
	{
		// not open yet?
		if(!IsShowing)
		{
			// anything to show?
			if(m_challengeInfoList.Count > 0)
			{
				// then show
				Show();
			}
		}
		else
		{
			// default to showing progress
			if(m_stateMachine.State == State.ShowingList)
			{
				m_stateMachine.SetState(State.HidingList, force: false);
			}
		}
		
		// hide for pause
		pauseTransition.Hide();
	}
	
	/// <summary>
	/// Unlike ShowForGame, this shows even with no challenges; when already open it re-shows a
	/// non-empty list.
	/// </summary>
	public void ShowForPause()
	{
		// not open yet?
		if(!IsShowing)
		{
			Show();
		}
		// show the list when not empty
		else if(list.ElementCount > 0)
		{
			m_stateMachine.SetState(State.ShowingList, force: false);
		}
		
		// show for pause
		pauseTransition.Show();
	}
	
	
	#region Accessors

	public bool IsShowingList
	{
		get { return (m_stateMachine.State == State.ShowingList); }
	}
	
	public bool IsShowingProgress
	{
		get { return (m_stateMachine.State == State.ShowingProgress); }
	}

	#endregion


	#region Member variables

	SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

	/// <summary>
	/// Order matters: the Hidden state picks the first flagged entry, and UpdateShowingProgress
	/// moves a shown entry to the back.
	/// </summary>
	List<ChallengeInfo> m_challengeInfoList = new List<ChallengeInfo>();
	/// <summary>
	/// While false, the Hidden state opens the list on its next update if the list has elements.
	/// </summary>
	bool m_hasShownList;

	// state machine progress vars
	ChallengeInfo m_showingChallengeInfo;
	float m_progressHideTime;

	#endregion

	#region GUIPiece methods

	protected override void OnEnable()
	{
		// do not show list onscreen upon enabling
	}

	/// <summary>
	/// Clearing the flag makes the list show again on the next Show.
	/// </summary>
	protected override void OnHiding()
	{
		m_hasShownList = false;
		m_stateMachine.SetState(State.Hidden, force: true);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		for (int i = 0 ; i < m_challengeInfoList.Count ; ++i)
		{
			ChallengeInfo info = m_challengeInfoList[i];

			float cr = info.challenge.CompletionRatio;
			// A change flags the entry when repeat progress isn't hidden or the ratio reaches its
			// best, and the challenge is complete or OverallRunCount is above zero. The ratio is
			// recorded regardless, so each change is judged once.
			if(cr != info.lastCompletionRatio)
			{
				if(!info.challenge.hideRepeatProgress || cr >= info.challenge.BestCompletionRatio)
				{
					if(cr == 1f || Mission.OverallRunCount > 0)
					{
						info.shouldShow = true;
					}
				}

				// update last cr
				info.lastCompletionRatio = cr;
			}
		}

		// Runs after flagging so the Hidden state sees this frame's flags.
		m_stateMachine.UpdateState();
	}

	#endregion


	#region State machine methods

	private enum State
	{
		Hidden,
		ShowingList,
		HidingList,
		ShowingProgress,
		HidingProgress
	}

	/// <summary>
	/// Both displays block coin-count auto show on entry, and OnStateExited lifts it, keeping the
	/// two from overlapping.
	/// </summary>
	private void OnStateEntered(State newState)
	{
		switch(newState)
		{
		case State.ShowingList:
			listTransition.Show();
			GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = true;
			break;
			
		case State.ShowingProgress:
			progress.Challenge = m_showingChallengeInfo.challenge;
			progressTransition.Show();
			GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = true;
			break;
		}
	}

	private void OnStateExited(State state, State nextState)
	{
		switch(state)
		{
		case State.ShowingList:
			listTransition.Hide();
			GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = false;
			break;
			
		case State.ShowingProgress:
			progressTransition.Hide();
			GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = false;
			break;
		}
	}

	/// <summary>
	/// A still-set shouldShow means the popup has just started: the hide time becomes stateGameTime
	/// plus progressShowDuration, e.g. 0 + 2 = 2. It ends early when another flagged entry has a
	/// higher last ratio.
	/// </summary>
	private void UpdateShowingProgress(float stateGameTime)
	{
		// start the timer if just started
		if(m_showingChallengeInfo.shouldShow)
		{
			m_progressHideTime = stateGameTime + progressShowDuration;
			m_showingChallengeInfo.shouldShow = false;
		}

		// check if the timer expired
		bool shouldTransition = (stateGameTime >= m_progressHideTime);

		// check if we should show something else
		if(!shouldTransition)
		{
			foreach(ChallengeInfo info in m_challengeInfoList)
			{
				// ignore this one
				if(info == m_showingChallengeInfo)
				{
					continue;
				}

				// should show and has progress > our ratio?
				if(info.shouldShow && info.lastCompletionRatio > m_showingChallengeInfo.lastCompletionRatio)
				{
					// then transition out, we want to show the next challenge in line
					shouldTransition = true;
					break;
				}
			}

		}

		// transition out?
		if(shouldTransition)
		{
			// remove and add to back of list
			m_challengeInfoList.Remove(m_showingChallengeInfo);
			// Moving the shown entry to the back lets other flagged entries win the Hidden state's
			// Find.
			m_challengeInfoList.Add(m_showingChallengeInfo);

			// transition
			m_stateMachine.SetState(State.HidingProgress, force: false);
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch(state)
		{
		case State.Hidden:
			// have not yet shown the list?
			if(!m_hasShownList && list.ElementCount > 0)
			{
				// The list comes first, once per show, before any progress popup.
				m_hasShownList = true;
				m_stateMachine.SetState(State.ShowingList, force: true);
			}
			else
			{
				// look for a challenge that should be shown
				m_showingChallengeInfo = m_challengeInfoList.Find(c => c.shouldShow);
				if(m_showingChallengeInfo != null)
				{
					m_stateMachine.SetState(State.ShowingProgress, force: false);
				}
			}
			break;

		case State.ShowingList:
			// The list dismisses itself after listShowDuration.
			if(stateGameTime >= listShowDuration)
			{
				m_stateMachine.SetState(State.HidingList, force: false);
			}
			break;

		case State.HidingList:
			// Waiting for the transition to finish before Hidden keeps a popup from starting while
			// the list is still visible.
			if(listTransition.IsHidden)
			{
				m_stateMachine.SetState(State.Hidden, force: false);
			}
			break;

		case State.ShowingProgress:
			UpdateShowingProgress(stateGameTime);
			break;

		case State.HidingProgress:
			if(progressTransition.IsHidden)
			{
				m_stateMachine.SetState(State.Hidden, force: false);
			}
			break;
		}
	}

	#endregion

	#region MonoBehaviour methods

	protected override void Awake()
	{
		base.Awake();

		// The callbacks are attached here, so state changes made before Awake would run no
		// handlers.
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
		m_stateMachine.StateUpdated += OnStateUpdated;
	}
	#endregion
}
