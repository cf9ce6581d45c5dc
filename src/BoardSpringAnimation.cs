/*
 * Animates spring nodes from model events. On the jump event each node resets to its base scale,
 * stretches to the extended scale with a back-in ease, holds, then shrinks linearly to the retract
 * scale, and a random jump sound plays. The shop event only resets node scales. Enabling rewinds
 * any existing chains and sets every node to the retract scale.
 */
using UnityEngine;
using System;

public class BoardSpringAnimation : MonoBehaviour
{
	public Transform[] springNodes = null;

	public Vector3 punchBaseScale = new Vector3( 1f, 1f, 1f );
	public Vector3 punchExtendedScale = new Vector3( 1f, 1f, 4f );
	public float punchScaleDuration = 0.5f;

	public Vector3 retractScale = new Vector3( 1f, 1f, 0f );
	public float retractDelay = 0.5f;
	public float retractDuration = 1f;

	public string jumpModelEvent = "jump";
	public string shopModelEvent = "shop";

	public AudioSourceSettings audioSourceSettings = null;
	public Sound[] jumpSounds = null;
	public FloatRange jumpSoundVolume = new FloatRange( 0.7f, 1f );
	
	private void OnModelEvent( ModelMesh.ModelEvent ev )
	{
		if( ev.name == jumpModelEvent )
		{
			CreateTweens();

			// Index i of m_tweens drives springNodes[i], so the two arrays must stay the same
			// length.
			for( int i = 0; i < springNodes.Length; i++ )
			{
				springNodes[i].localScale = punchBaseScale;
				m_tweens[i].restart( true );
			}

			PlayJumpSound();
		}
		else if( ev.name == shopModelEvent )
		{
			for( int i = 0; i < springNodes.Length; i++ )
			{
				springNodes[i].localScale = punchBaseScale;
			}
		}
	}

	private GoTweenChain[] m_tweens = null;

	private void OnEnable()
	{
		// The chains exist only after the first jump, so this rewind is skipped before then.
		if( m_tweens != null )
		{
			ListUtils.ForEach<GoTweenChain>( m_tweens, c => c.rewind( true ) );
		}

		ListUtils.ForEach<Transform>( springNodes, s => s.localScale = retractScale );
	}

	private AudioSource m_audio = null;

	private void OnDisable()
	{
		m_audio.Stop();
	}
	
	private void Awake()
	{
		m_audio = audioSourceSettings.CreateSource( gameObject );
	}

	private void CreateTweens()
	{
		// The chains are built once, on the first jump, and are reused afterwards. Scale, duration
		// or delay values changed later are not picked up.
		if( m_tweens == null )
		{
			m_tweens = new GoTweenChain[springNodes.Length];
			for( int i = 0; i < springNodes.Length; i++ )
			{
				// The chains update in LateUpdate, so their scale is written after ordinary Update
				// work in the same frame.
				m_tweens[i] = new GoTweenChain( new GoTweenCollectionConfig().setUpdateType( GoUpdateType.LateUpdate ) );
				m_tweens[i].append( new GoTween( springNodes[i], punchScaleDuration, new GoTweenConfig().scale( punchExtendedScale ).setEaseType( GoEaseType.BackIn ) ) );
				m_tweens[i].appendDelay( retractDelay );
				m_tweens[i].append( new GoTween( springNodes[i], retractDuration, new GoTweenConfig().scale( retractScale ).setEaseType( GoEaseType.Linear ) ) );
			}
		}
	}
	
	private void PlayJumpSound()
	{
		// An empty sound array skips playback. Otherwise the current clip is stopped, and a random
		// clip plays at a volume drawn from jumpSoundVolume.
		if( jumpSounds.Length > 0 )
		{
			m_audio.Stop();
			m_audio.clip = jumpSounds[UnityEngine.Random.Range( 0, jumpSounds.Length )].clip;
			m_audio.volume = jumpSoundVolume.GetRandomValue();
			m_audio.Play();
		}
	}
}
