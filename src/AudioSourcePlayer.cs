/*
 * Drives one AudioSource spawned by AudioManager through the states Playing, Killing and Wasted.
 * Initialize sets the clip, loop flag and mixer group, fades the group in if asked, and starts
 * playback. Kill either fades the group out and then stops, or stops at once. Update counts
 * timePlaying down and marks the player Wasted once the time is spent and the source is silent,
 * broadcasting the optional event name once. AudioManager then calls Destroy.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioSourcePlayer : MonoBehaviour
{
	private AudioSourceType		audioSourceType;
	private AudioSoureState		audioSourceState;
	private AudioSource			audioSource;
	/// <summary>
	/// Seconds left before Wasted can be declared: the clip length for one-shots, 1,000,000 for
	/// loops, the fade time while killing, and 0 after an instant kill.
	/// </summary>
	private float				timePlaying;
	private string				onAudioSourceWastedEvent;
	
	public	string				filename;	

	//

	private List<Tween>			tweens				= new List<Tween>();

	//
	// Public methods.
	//

	public void Initialize( AudioSourceType _sourceType, AudioMixerGroup _mixerGroup, AudioClip _clip, bool _looped, float _fadeInTime, string _onAudioSourceWastedEvent=null )
	{
		filename = _clip.name;
		audioSourceState = AudioSoureState.Playing;
		onAudioSourceWastedEvent = _onAudioSourceWastedEvent;

		audioSource = gameObject.GetComponentInChildren<AudioSource>();

		audioSourceType = _sourceType;
		audioSource.clip = _clip;
		audioSource.loop = _looped;
		audioSource.outputAudioMixerGroup = _mixerGroup;

		// A fade time under a millisecond sets the group to full level at once, as happens for
		// sfx, which pass 0.
		if( _fadeInTime < 0.001f )
		{
			audioSource.outputAudioMixerGroup.audioMixer.SetFloat( _mixerGroup.name + "Vol", BalanceHardcoded.BALANCE_MAX_VOL_VALUE );
		}
		else
		{
			audioSource.outputAudioMixerGroup.audioMixer.SetFloat( _mixerGroup.name + "Vol", BalanceHardcoded.BALANCE_MIN_VOL_VALUE );

			// The group starts at the minimum so that the tween ramps up from silence. It is the
			// group level that fades, not the source volume.
			tweens.Add( audioSource.outputAudioMixerGroup.audioMixer.DOSetFloat( _mixerGroup.name + "Vol", BalanceHardcoded.BALANCE_MAX_VOL_VALUE, _fadeInTime ).SetEase( Ease.OutQuad ) );
		}

		if( !_looped )
			timePlaying = audioSource.clip.length;
		else
			timePlaying = 1.0f * 1000000.0f;

		audioSource.Play();
	}

	public AudioMixerGroup GetMixerGroup()
	{
		return audioSource.outputAudioMixerGroup;
	}	

	//

	public void Kill( float _fadeOutTime, bool _removeOnAudioSourceWastedEvent=false )
	{
		//

		if( _removeOnAudioSourceWastedEvent )
			onAudioSourceWastedEvent = null;

		//
		// Kill by tween.
		//

		if( _fadeOutTime > 0.001f )
		{
			audioSourceState = AudioSoureState.Killing;

			timePlaying = _fadeOutTime;

			// The source stops only when the fade completes, and Update cannot mark it Wasted
			// until timePlaying has run out.
			tweens.Add( audioSource.outputAudioMixerGroup.audioMixer.DOSetFloat( audioSource.outputAudioMixerGroup.name + "Vol", BalanceHardcoded.BALANCE_MIN_VOL_VALUE, _fadeOutTime ).SetEase( Ease.InCubic ).OnComplete( () => 
				{ audioSource.Stop(); 
			} ) );
		}
		
		//
		// Kill instantly.
		//

		else
		{
			timePlaying = 0.0f;
			audioSource.Stop();
		}
	}

	public AudioSourceType GetSourceType()
	{
		return audioSourceType;
	}

	public AudioSoureState GetSourceState()
	{
		return audioSourceState;
	}

	public string GetSourceName()
	{
		return audioSource.clip.name;
	}

	public void Update()
	{
		if( timePlaying <= 0.0f && null != audioSource && !audioSource.isPlaying && audioSourceState != AudioSoureState.Wasted )
		{
			audioSourceState = AudioSoureState.Wasted;

			if( null != onAudioSourceWastedEvent )
				EventManager.Instance.BroadcastEvent( onAudioSourceWastedEvent );
		}
		else
		{
			timePlaying -= Time.deltaTime;
		}
	}

	public void Destroy()
	{
		Destroy( gameObject );
	}

	//
	// Private methods.
	//
	
	private void KillTweens()
	{
		for( int index = 0; index < tweens.Count; ++index )
		{
			tweens[ index ].Kill ();
		}
		
		tweens.Clear();
	}
	
	void OnDestroy()
	{
		audioSource.Stop();
		KillTweens();
	}
}
