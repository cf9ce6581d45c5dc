/*
 * A booster that, while enabled, keeps a magnet backpack spawned at the player and counts down its
 * duration until its progress reaches zero and the base LateUpdate destroys it.
 */
using UnityEngine;

public class Item_CoinMagnet : Item_Booster
{
	/******** Exposed Attributes ********/
	[HeaderAttribute("Coin Magnet")]
	public float duration = 30f;
	public MagnetBackpack magnetBackpackPrefab;

	/******** State ********/
	private float m_timer;
	private MagnetBackpack m_magnetBackpackInstance;
	
	/******** Properties ********/
	public override bool CanUse
	{
		get
		{
			// It can only be used before the mission has covered any distance.
			return base.CanUse && Mission.Instance.CurrentDistance <= 0;
		}
	}
			
	public override float CurrentProgress
	{
		get
		{
			// For example, a duration of 30 with 15 seconds left gives 0.5.
			return m_timer / duration;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_timer = duration;
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		Vector3 playerPosition = Player.Instance ? Player.Instance.transform.position : Vector3.zero;
		m_magnetBackpackInstance = Pool.Spawn<MagnetBackpack>(magnetBackpackPrefab, playerPosition, Quaternion.identity);
	}
	
	protected void Update()
	{
		// The timer is clamped at zero so progress reaches exactly 0 for the base destruction
		// check.
		m_timer = Mathf.Max(0, m_timer - Time.deltaTime);
	}
	
	/// <summary>
	/// Destroys the magnet
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_magnetBackpackInstance)
		{
			Pool.Despawn(m_magnetBackpackInstance);
			m_magnetBackpackInstance = null;
		}
		
		base.OnDestroy();
	}
}
