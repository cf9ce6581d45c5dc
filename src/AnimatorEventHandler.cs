/*
 * Reacts to named events by playing a random sound from the matching sound entry, raising a
 * footstep callback, and reporting model-look changes. Each kind is looked up by name in its own
 * list, so one name can trigger all three. Sound playback can be gated and scaled by Animator
 * parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnimatorEventHandler : MonoBehaviour
{
	[Serializable]
	public class Event
	{
        public string name = null;
	}
	
	[Serializable]
	public class SoundEvent : Event
	{
		public Sound[] sounds = null;
		public string volumeParameter = null;
		public string enableParameter = null;
	}
	
	[Serializable]
	public class FootstepEvent : Event
	{
		public FootstepType footstepType;
	}

	[Serializable]
	public class ModelLookEvent : Event
	{
		public bool enabled = false;
	}

    public List<SoundEvent> soundEvents = null;
    public List<FootstepEvent> footstepEvents = null;
    public List<ModelLookEvent> modelLookEvents = null;
    public AudioSourceSettings audioSourceSettings = null;
	
	public Action<FootstepType> Footstepped;
	public Action<bool> ModelLookChanged;

    private AudioSource m_audio = null;
    private Animator m_animator = null;

    private string m_lastEventName = null;
    private float m_lastEventTime = 0f;
	
	/// <summary>
	/// A repeat of the same name at the same Time.time is treated as a duplicate and ignored.
	/// Time.time does not change within a frame, so only same-frame repeats are dropped.
	/// </summary>
	private void HandleEvent( string eventName )
	{
		// Required because the OnStateEnter event seems to come through twice ... weird
        float currentTime = Time.time;
        if( m_lastEventName == eventName && m_lastEventTime == currentTime )
        {
            return;
        }
        m_lastEventName = eventName;
        m_lastEventTime = currentTime;

		// Play a sound
        SoundEvent foundSoundEvent = soundEvents.Find( s => s.name == eventName );
        // No matching entry, or an entry with an empty sound array, plays nothing, but the
        // footstep and look checks still run.
        if( foundSoundEvent != null && foundSoundEvent.sounds.Length > 0 )
        {
            bool soundEnabled = true;
            // When there is no Animator or the parameter name is empty, the sound is on. Otherwise
            // an Animator bool of that name decides.
            if( m_animator && !String.IsNullOrEmpty( foundSoundEvent.enableParameter ) )
            {
                soundEnabled = m_animator.GetBool( foundSoundEvent.enableParameter );
            }

            if( soundEnabled )
            {
                // The integer Random.Range excludes its upper bound, so every index in the array
                // can be picked with equal chance.
                Sound sound = foundSoundEvent.sounds[UnityEngine.Random.Range( 0, foundSoundEvent.sounds.Length )];
                float volume = 1f;
                if( m_animator && !String.IsNullOrEmpty( foundSoundEvent.volumeParameter ) )
                {
                    // The Animator float is clamped into 0..1 before it is used as the volume.
                    volume = Mathf.Clamp01( m_animator.GetFloat( foundSoundEvent.volumeParameter ) );
                }
				PlaySound( sound, volume );
            }
        }

		// Fire a footstep event
        FootstepEvent foundFootstepEvent = footstepEvents.Find( f => f.name == eventName );
		if( foundFootstepEvent != null )
		{
			// A footstep entry with no subscriber only logs an error in play mode and is silent in
			// the editor.
			if( Footstepped != null )
			{
				Footstepped( foundFootstepEvent.footstepType );
			}
			else if( Application.isPlaying )
			{
				Log.Error( this, "Footstepped is null!" );
			}
		}

		// Model look check
		if( ModelLookChanged != null )
		{
            // The model-look list is searched only when someone is listening.
            ModelLookEvent foundModelLookEvent = modelLookEvents.Find( f => f.name == eventName );
            if( foundModelLookEvent != null )
			{
	            ModelLookChanged( foundModelLookEvent.enabled );
			}
		}
	}

	/// <summary>
	/// One AudioSource is shared, so setting a new clip and calling Play cuts off whatever was
	/// playing.
	/// </summary>
	public void PlaySound( Sound sound, float volume )
	{
		m_audio.clip = sound.clip;
		m_audio.volume = volume;
		m_audio.Play();
	}

	private void Awake()
	{
		m_animator = GetComponent<Animator>();
		// The audio source is created only when settings are assigned.
		if( audioSourceSettings ) 
        {
			m_audio = audioSourceSettings.CreateSource( gameObject );
		}
	}
}
