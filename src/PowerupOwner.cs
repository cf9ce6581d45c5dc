/*
 * Marks a spawned object with the UID of the player who owns it. The setter raises
 * OwnerPlayerUIDChanged only on an actual change, while Awake and OnDespawn reset it to 0 without
 * raising it.
 */
using UnityEngine;

public class PowerupOwner : MonoBehaviour
{
	public System.Action OwnerPlayerUIDChanged;
	public int OwnerPlayerUID
	{
		get
		{
			return m_ownerPlayerUID;
		}

		set
		{
			int oldValue = m_ownerPlayerUID;
			m_ownerPlayerUID = value;
			if (oldValue != value && OwnerPlayerUIDChanged != null)
			{
				OwnerPlayerUIDChanged();
			}
		}
	}

	private int m_ownerPlayerUID				= 0;


	private void Awake()
	{
		m_ownerPlayerUID = 0;
	}


	private void OnDespawn()
	{
		m_ownerPlayerUID = 0;
	}
}
