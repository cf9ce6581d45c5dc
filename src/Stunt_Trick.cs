using System;
using UnityEngine;

/// <summary>
/// Scores every trick landed cleanly, by the first descriptor matching the player's category
/// and the trick's direction, times scoreMultiplier.
/// </summary>
public class Stunt_Trick : Stunt
{
	[Serializable]
	public class TrickDescriptor
	{
		public string playerCategory;	// empty matches every player
		public Player.TrickDirectionMask directions = Player.TrickDirectionMask.Any;
		public string description = "Trick!";
		public int score = 100;
	}

	public TrickDescriptor[] trickDescriptors;
	public ModifiableFloat scoreMultiplier = 1.0f;

	public static Stunt_Trick Instance { get; private set; }

	private void OnTrickFinished(Player player, Player.Trick trick, bool success)
	{
		if (!success)
		{
			return;
		}

		// Only the first matching descriptor scores, so specific categories and directions must
		// come before catch-alls.
		for (int i = 0; i < trickDescriptors.Length; ++i)
		{
			TrickDescriptor descriptor = trickDescriptors[i];

			// directions is a bit mask indexed by the direction value: direction 2 matches when
			// bit 4 is set.
			if ((string.IsNullOrEmpty(descriptor.playerCategory) || descriptor.playerCategory == player.Category) &&
				((int)descriptor.directions & (1 << (int)trick.direction)) != 0)
			{
				// Score 100 with a multiplier of 1.25 gives 125 points, rounded to a whole number.
				int score = Mathf.RoundToInt(descriptor.score * (float)scoreMultiplier);
				Manager.AddScore(score, descriptor.description, 1, player.IgnitionLevel != FlamePowerup.Level.None);
				break;
			}
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		// Clears Instance only if it still points here, so a newer instance is kept.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	protected override void OnEnable()
	{
		Player.TrickFinished += OnTrickFinished;
	}

	protected override void OnDisable()
	{
		Player.TrickFinished -= OnTrickFinished;
	}
}
