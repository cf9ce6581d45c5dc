using UnityEngine;

public class Modifier_Mount : Modifier
{
	public string playerReferenceName;
	public bool startIgnited = true;

	private bool m_isMounted;

#region Monobehaviour functions
	/// <summary>
	/// Any mount or dismount clears the flag, including the mount this component triggers itself.
	/// </summary>
	private void OnPlayerMount(Player previousPlayer, Player mountedPlayer, Actor sourceActor, bool wasDamageDone)
	{
		m_isMounted = false;
	}

	private void OnPlayerDismount(Player previousPlayer, Player player)
	{
		m_isMounted = false;
	}
#endregion

	/// <summary>
	/// The player reference asset is loaded only for the duration of the mount call and then
	/// unloaded.
	/// </summary>
	private Player Mount()
	{
		var curPlayer = Player.Instance;
		if(!curPlayer)
		{
			return null;
		}
		
		var playerRef = AssetManager.LoadAsset<PlayerReference>("Players/" + playerReferenceName);
		
		var mountedPlayer = curPlayer.Mount(playerRef.playerPrefab, curPlayer.transform.position, curPlayer.transform.rotation, startIgnited, Vector2.zero, null, true);
		AssetManager.UnloadAsset(playerRef);
		
		return mountedPlayer;
	}

	protected override void OnEnable()
	{
		m_isMounted = false;
		
		// Try to mount now
		var player = Mount();
		if(player)
		{
			m_isMounted = true;
		}

		// Track when we dismount
		Player.Mounted += OnPlayerMount;
		Player.Dismounted += OnPlayerDismount;
	}

	protected override void OnDisable()
	{
		Player.Mounted -= OnPlayerMount;
		Player.Dismounted -= OnPlayerDismount;
	}

	
}
