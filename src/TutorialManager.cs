using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The tutorial page sets and which of them the player has seen. A set becomes due once the
/// player reaches its rank; a set still unseen when the player reaches its skip rank is no
/// longer useful and is marked as seen without being shown. Seen sets are kept in the save game.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	public const string ViewedKeyPrefix = "tutorial_viewed_";

	[Serializable]
	public class Page
	{
		public string textureName;
		/// <summary>
		/// The localisation term shown under the page; empty for none.
		/// </summary>
		public string description;
		public TutorialButtonAction buttonAction;
		public string buttonText;
		public CommentMessage[] commentMessages;

		public string Description
		{
			get { return description; }
		}
	}

	[Serializable]
	public class PageSet
	{
		public string name;
		/// <summary>
		/// The rank from which the set is shown.
		/// </summary>
		public int rank;
		/// <summary>
		/// The rank from which the set, if still unseen, is skipped; 0 never skips it.
		/// </summary>
		public int skipRank;
		public Page[] pages;
	}

	[Header("Tutorials")]
	public PageSet[] pageSets;

	/// <summary>
	/// Marks as seen the unseen sets the player has ranked past.
	/// </summary>
	public void UpdateSkippedPageSets()
	{
		int rank = Singleton<RankManager>.Instance.CurrentRank;
		foreach (PageSet pageSet in pageSets)
		{
			if (pageSet.skipRank > 0 && rank >= pageSet.skipRank && !IsPageSetViewed(pageSet))
			{
				MarkPageSetViewed(pageSet);
			}
		}
	}

	public bool HasUnviewedPageSets()
	{
		return GetPageSetsToShow().Count > 0;
	}

	/// <summary>
	/// The unseen sets due at the player's rank, in order.
	/// </summary>
	public List<PageSet> GetPageSetsToShow()
	{
		int rank = Singleton<RankManager>.Instance.CurrentRank;
		return new List<PageSet>(Array.FindAll(pageSets, s => rank >= s.rank && !IsPageSetViewed(s)));
	}

	/// <summary>
	/// The sets already seen, in order.
	/// </summary>
	public List<PageSet> GetViewedPageSets()
	{
		return new List<PageSet>(Array.FindAll(pageSets, s => IsPageSetViewed(s)));
	}

	public void MarkPageSetViewed(PageSet pageSet)
	{
		SaveGameManager.SetProperty(ViewedKeyPrefix + pageSet.name, 1);
	}

	private bool IsPageSetViewed(PageSet pageSet)
	{
		return SaveGameManager.GetProperty(ViewedKeyPrefix + pageSet.name) != 0;
	}
}
