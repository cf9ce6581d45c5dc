using UnityEngine;

public class Item_InstantMount : Item_Booster
{
	/******** Exposed ********/
	[HeaderAttribute("Instant Mount")]
	public string playerReferenceName;
	/// <summary>
	/// If true, the mounted glider's propeller will already be spinning upon instantiation.
	/// </summary>
	public bool startIgnited;
	
	/// <summary>
	/// The minimum speed to set the player
	/// </summary>
	public float minSpeed = 10f;
	
	/// <summary>
	/// The minimum angle, in degrees, to set the player
	/// </summary>
	public float minPitch = -60f;
	
	/// <summary>
	/// The maximum angle, in degrees, to set the player
	/// </summary>
	public float maxPitch = 60f;
	
	/******** State ********/
	private Player m_player;

	/******** Properties ********/
	
	public override float CurrentProgress
	{
		get
		{
			// Once the mounted player is replaced, progress reads 0 and the booster destroys
			// itself.
			if (m_player && m_player == Player.Instance)
			{
				return m_player.TimeToLiveRatio;
			}
			return 0f;
		}
	}
	
	/******** Methods ********/
	
	protected override void Awake()
	{
		base.Awake();
		
		// Player.Instance must exist when the booster is used.
		Player player = Player.Instance;
		
		Vector3 euler = player.transform.eulerAngles;
		
		// Euler z lies in 0–360, and values above 180 are negative pitch. With minPitch -60, 280
		// (-80°) becomes 300 (-60°).
		if (euler.z > 180f)
		{
			euler.z = Mathf.Max(euler.z, 360f + minPitch);
		}
		else
		{
			euler.z = Mathf.Min(euler.z, maxPitch);
		}
		
		// Only pitch about z is kept.
		euler.x = 0;
		euler.y = 0;
		
		Quaternion newRotation = Quaternion.Euler(euler);
		
		Vector3 speed = Vector3.zero;
		
		if (minSpeed > 0)
		{
			// Forward is local +x. Only the shortfall is added: a projected speed of 4 with
			// minSpeed 10 adds 6.
			Vector3 newForward = newRotation * Vector3.right;
			float projectedSpeed = Vector3.Dot(newForward, player.Actor.Velocity);
			
			if (projectedSpeed < minSpeed)
			{
				speed.x = minSpeed - projectedSpeed;
			}
		}
		
		PlayerReference playerRef = AssetManager.LoadAsset<PlayerReference>("Players/" + playerReferenceName);
		
		m_player = player.Mount(playerRef.playerPrefab, player.transform.position, newRotation, startIgnited, speed);
		
		// The reference is needed only for Mount, so it is released right after.
		AssetManager.UnloadAsset(playerRef);
	}
}
