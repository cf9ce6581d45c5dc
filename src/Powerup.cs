/*
 * Base for powerups, holding display data, target kind, sounds and speech. OnPowerupUsed plays the
 * use sound in the UI group when one is set, and OnPowerupApplied records the owning player UID
 * that subclasses read after calling the base method.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class Powerup : MonoBehaviour
{
	public string displayName			= string.Empty;
	public string iconName				= string.Empty;
	public PowerupTarget target;

	public Sound soundOnUse;
	public SpeechBag speechOnApply;
	public SpeechBag speechOnHit;
	public SpeechBag speechOnDenied;

	private int m_ownerPlayerUID		= 0;
	public int OwnerPlayerUID { get { return m_ownerPlayerUID; } }


	public virtual void OnPowerupUsed()
	{
		if (soundOnUse)
		{
			SoundManager.Instance.PlaySound(soundOnUse, SoundGroup.UI);
		}
	}


	public virtual void OnPowerupApplied(int ownerPlayer)
	{
		m_ownerPlayerUID = ownerPlayer;
	}
}
