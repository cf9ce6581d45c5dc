using UnityEngine;
using System;

/// <summary>
/// The player's rank and difficulty. The rank follows from the stars of every finalised
/// objective (counted by the ChallengeManager from the save game): each rank needs its
/// starsToComplete stars to pass to the next one. The difficulty is a save game property.
/// Load reads both again; call it whenever the save game or the finalised objectives change.
/// </summary>
public class RankManager : Singleton<RankManager>
{
	public const string DifficultyKey = "difficulty";
	
	[Serializable]
	public class RankDescriptor
	{
		/// <summary>
		/// The stars needed on this rank to reach the next one.
		/// </summary>
		public int starsToComplete = 10;
	}
	
	/// <summary>
	/// Raised when the difficulty changes, by the player or by a loaded save game.
	/// </summary>
	public static Action<Difficulty> DifficultyChanged;
	
	/// <summary>
	/// One descriptor per rank, the first for rank 1. The last rank has no next one.
	/// </summary>
	[Header("Ranks")]
	public RankDescriptor[] ranks;
	
	private int m_currentRank = 1;
	private int m_starsForCurrentRank;
	private Difficulty m_currentDifficulty = Difficulty.Easy;
	
	/// <summary>
	/// The rank, from 1.
	/// </summary>
	public int CurrentRank
	{
		get { return m_currentRank; }
	}
	
	public RankDescriptor CurrentRankDescriptor
	{
		get { return ranks[m_currentRank - 1]; }
	}
	
	/// <summary>
	/// The stars gained since reaching the current rank. On the last rank it keeps counting past
	/// starsToComplete.
	/// </summary>
	public int StarsForCurrentRank
	{
		get { return m_starsForCurrentRank; }
	}
	
	public Difficulty CurrentDifficulty
	{
		get { return m_currentDifficulty; }
		set
		{
			SaveGameManager.SetProperty(DifficultyKey, (int)value);
			SetDifficulty(value);
		}
	}
	
	/// <summary>
	/// Counts the finalised stars again and works out the rank and the difficulty from the save
	/// game.
	/// </summary>
	public void Load()
	{
		ChallengeManager.Instance.CountStars();
		int stars = ChallengeManager.Instance.TotalCurrentStars;
		
		// Walk up the ranks while the stars cover each one. Example: ranks of 5, 8 and 10 stars
		// with 15 stars give rank 3 with 2 stars on it.
		int rank = 1;
		while (rank < ranks.Length && stars >= ranks[rank - 1].starsToComplete)
		{
			stars -= ranks[rank - 1].starsToComplete;
			rank++;
		}
		m_currentRank = rank;
		m_starsForCurrentRank = stars;
		
		SetDifficulty(DifficultyUtils.DifficultyFromInt(SaveGameManager.GetProperty(DifficultyKey)));
	}
	
	private void SetDifficulty(Difficulty difficulty)
	{
		if (difficulty == m_currentDifficulty)
		{
			return;
		}
		m_currentDifficulty = difficulty;
		if (DifficultyChanged != null)
		{
			DifficultyChanged(difficulty);
		}
	}
}
