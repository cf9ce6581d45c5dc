using System;
using UnityEngine;

/// <summary>
/// Scores gliding: a player of a descriptor's category that stays in the air for the glide
/// level's minGlideDuration (levels indexed by its current flame level) scores and is ignited
/// to the next flame level, and the glide starts counting again.
/// </summary>
public class Stunt_Glide : Stunt
{
	[Serializable]
	public class GlideLevel
	{
		public ModifiableFloat minGlideDuration = 2.0f;
		public string description = "Glide!";
		public int score = 200;
	}

	[Serializable]
	public class GlideDescriptor
	{
		public string category;
		public GlideLevel[] glideLevels;
	}

	public GlideDescriptor[] descriptors;

	public static Stunt_Glide Instance { get; private set; }

	private float m_glideTime;

	private GlideDescriptor FindDescriptor(string playerCategory)
	{
		for (int i = 0; i < descriptors.Length; ++i)
		{
			if (descriptors[i].category == playerCategory)
			{
				return descriptors[i];
			}
		}
		return null;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	protected override void OnEnable()
	{
		m_glideTime = 0.0f;
	}

	protected override void OnDisable()
	{
		m_glideTime = 0.0f;
	}

	public override void OnReset()
	{
		m_glideTime = 0.0f;
	}

	private void FixedUpdate()
	{
		Player player = Player.Instance;

		if (!player || !player.Actor || player.Actor.OnGround)
		{
			m_glideTime = 0.0f;
			return;
		}

		GlideDescriptor descriptor = FindDescriptor(player.Category);
		int level = (int)player.IgnitionLevel;

		if (descriptor == null || descriptor.glideLevels == null || level >= descriptor.glideLevels.Length)
		{
			m_glideTime = 0.0f;
			return;
		}

		GlideLevel glideLevel = descriptor.glideLevels[level];
		m_glideTime += Time.deltaTime;

		if (m_glideTime >= glideLevel.minGlideDuration && level + 1 <= (int)FlamePowerup.Level.SuperBlue)
		{
			m_glideTime = 0.0f;
			player.Ignite((FlamePowerup.Level)(level + 1));
			Manager.AddScore(glideLevel.score, glideLevel.description, 1, true);
		}
	}
}
