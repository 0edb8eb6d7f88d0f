/*
 * Plays every sound by spawning an AudioSourcePlayer prefab per clip, routing it to a mixer group
 * and tracking it in playingAudioSources. A player stays tracked until it reports itself Wasted;
 * Update then destroys it. Clips are looked up by name in three lists: score (always looped),
 * event music and sfx. PlayScore and PlayEvent fade out the first playing source of the same kind
 * before spawning. Starting an event fades the score parent group down; KillEvent or the
 * OnTimeToResumeScore event fades it back up. Volumes live in exposed mixer parameters named after
 * each group plus "Vol".
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
	[Header("Mixer Visualization")]
	public AudioMixerGroup      sfxMixerParent;
	public AudioMixerGroup		musicMixerParent;
	public AudioMixerGroup		musicScoreMixerParent;
	/// <summary>
	/// Pools of child groups. GetFreeMixer hands out a group no tracked player is using, so each
	/// music source gets its own Vol parameter to fade.
	/// </summary>
	public List<AudioMixerGroup> sfxMixers;
	public List<AudioMixerGroup> musicEventMixers;
	public List<AudioMixerGroup> musicScoreMixers;

	[Header("Audio Clips Visualization")]
	public List<AudioClip>		sfxList;
	public List<AudioClip>		musicEventList;
	public List<AudioClip>		musicScoreList;

	[Header("AudioSourcePlayer prefab")]
	public GameObject           audioSourcePlayerPrefab;

	//

	private static AudioManager		instance;
	/// <summary>
	/// Holds every spawned player, including those that are fading out or already stopped. An entry
	/// leaves the list only in Update, once its state is Wasted.
	/// </summary>
	private List<AudioSourcePlayer>	playingAudioSources = new List<AudioSourcePlayer>();
	/// <summary>
	/// Mixer fades started by this manager. OnDestroy kills and clears them together.
	/// </summary>
	private List<Tween>				tweens				= new List<Tween>();

	//
	// UnityEvents.
	//
	
	void OnEnable()
	{
		// Clear all residual persistent float vol values.
		musicScoreMixerParent.audioMixer.ClearFloat ( musicScoreMixerParent.name + "Vol" );

		// Values set by SetFloat or by a fade stay on the mixer until cleared. Without this loop,
		// a group left at the minimum would stay silent.
		for( int i=0; i<musicScoreMixers.Count; ++i )
			musicScoreMixers[i].audioMixer.ClearFloat ( musicScoreMixers[i].name + "Vol" );

		for( int i=0; i<musicEventMixers.Count; ++i )
			musicEventMixers[i].audioMixer.ClearFloat ( musicEventMixers[i].name + "Vol" );

		for( int i=0; i<sfxMixers.Count; ++i )
			sfxMixers[i].audioMixer.ClearFloat ( sfxMixers[i].name + "Vol" );

		// The master levels are reapplied because ClearFloat removed them as well. Each call also
		// writes the same value back to Save.Persistent.
		SetSfxVol	 (Save.Persistent.GetSfxVol()  );
		SetMusicVol  (Save.Persistent.GetMusicVol());

		//

		EventManager.Instance.StartListening( "OnTimeToResumeScore", OnTimeToResumeScore );
	}

	void OnApplicationQuit()
	{
		// Read in OnDisable, so that EventManager is not called while the app shuts down.
		AppManager.isQuitting = true;
	}

	void OnDisable()
	{
		if (AppManager.isQuitting)
		{
			return;
		}
		EventManager.Instance.StopListening( "OnTimeToResumeScore", OnTimeToResumeScore );
	}

	//
	//
	// Public Interface 
	//
	//

	//
	// Avaiable properties.
	//

	public static AudioManager Instance
	{
		get
		{
			if( !instance )
			{
				instance = FindObjectOfType( typeof( AudioManager  ) ) as AudioManager ;

				if( !instance )
				{
					Utils.LogMagenta("There needs to be one active AudioManager script on a GameObject in your scene.");
				}
			}
			return instance;
		}
	}


	public static bool IsAvailable()
	{
		if( null == Instance )
			return false;

		return true;
	}

	public void SetMusicVol( float musicVol )
	{
		// Maps the 0..1 setting onto the mixer range with a power curve. For example, 0 gives -80,
		// 1 gives BALANCE_MAX_VOL_VALUE (0), and 0.5 gives 0.5^0.3 ≈ 0.81, about -15. Lerp clamps
		// t, so inputs above 1 give the maximum. The raw setting, not the mapped value, is saved.
		float newVol =  Mathf.Lerp( BalanceHardcoded.BALANCE_MIN_VOL_VALUE, BalanceHardcoded.BALANCE_MAX_VOL_VALUE, Mathf.Pow( musicVol, 0.3f ) );

		musicMixerParent.audioMixer.SetFloat( musicMixerParent.name + "Vol", newVol );
		Save.Persistent.SetMusicVol( musicVol );
	}

	public void SetSfxVol( float sfxVol )
	{
		float newVol =  Mathf.Lerp( BalanceHardcoded.BALANCE_MIN_VOL_VALUE, BalanceHardcoded.BALANCE_MAX_VOL_VALUE, Mathf.Pow( sfxVol, 0.3f ) );

		sfxMixerParent.audioMixer.SetFloat( sfxMixerParent.name + "Vol", newVol );
		Save.Persistent.SetSfxVol( sfxVol );
	}

	//
	// Public control.
	//

	public void FadeOutAllAudio( float _fadeOutTime )
	{
		// The saved volumes are not changed, so a later SetMusicVol, SetSfxVol or OnEnable brings
		// the levels back.
		tweens.Add( musicMixerParent.audioMixer.DOSetFloat( musicMixerParent.name + "Vol", BalanceHardcoded.BALANCE_MIN_VOL_VALUE, _fadeOutTime ).SetEase( Ease.InCubic ) );
		tweens.Add( sfxMixerParent.audioMixer.DOSetFloat( sfxMixerParent.name + "Vol", BalanceHardcoded.BALANCE_MIN_VOL_VALUE, _fadeOutTime ).SetEase( Ease.InCubic ) );
	}

	//
	// Events.
	//
	
	public void OnTimeToResumeScore()
	{
		ResumeScore();
	}

	//
	// Private synthesis tools.
	//

	private bool AudioSourceTypePlaying( AudioSourceType _audioSourceType )
	{	
		// Only sources in the Playing state count; a source that is fading out (Killing) does not.
		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			if( playingAudioSources[index].GetSourceType() == _audioSourceType  && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
				return true;
		}

		return false;
	}

	private bool IsMixerBusy( AudioMixerGroup _mixerGroup )
	{					
		// A group counts as busy while any tracked player uses it, whatever that player's state. A
		// source still fading out, or waiting for removal in Update, therefore keeps its group
		// reserved.
		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			if( playingAudioSources[index].GetMixerGroup() == _mixerGroup)
				return true;
		}

		return false;
	}

	private AudioMixerGroup GetFreeMixer( AudioSourceType _audioSourceType )
	{
		//
		// Process by intended destination.
		//

		if( AudioSourceType.MusicScore == _audioSourceType  )
		{
			for (int index=0; index < musicScoreMixers.Count; ++index  )
			{								
				if( false == IsMixerBusy( musicScoreMixers[index] ) )
					return musicScoreMixers[index];
			}

			Utils.LogRed("No free mixer found for music score! Critical!");
			// When every group is taken, the first one is shared with the player already on it,
			// and both players' fades drive the same parameter.
			return musicScoreMixers[0];
		}

		//

		if( AudioSourceType.MusicEvent == _audioSourceType  )
		{
			for (int index=0; index < musicEventMixers.Count; ++index  )
			{								
				if( false == IsMixerBusy( musicEventMixers[index] ) )
					return musicEventMixers[index];
			}

			Utils.LogRed("No free mixer found for music event! Critical!");
			return musicEventMixers[0];
		}
		
		//
		// Default sfx.
		//

		return sfxMixers[0];
	}

	//
	// Public methods.
	//

	public void PlayEvent( string _clipId, bool _looped, float _overrideDefaultFadeInTime=-1.0f, string _onAudioSourceWastedEvent=null )
	{
		//
		// Override fade-in time.
		//

		if( _overrideDefaultFadeInTime < 0.0f )
			_overrideDefaultFadeInTime = BalanceHardcoded.BALANCE_MUSIC_EVENT_FADE_IN;

		//
		// If already playing, return.
		//

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			// An id that is already playing is left alone, whatever its kind. In that case the
			// score is not ducked again either.
			if (playingAudioSources[index].GetSourceName().Equals(_clipId)  && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{
				return;
			}
		}

		//
		// Kill eventual other playing event.
		//

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			if( playingAudioSources[index].GetSourceType() == AudioSourceType.MusicEvent && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{
				// Passing true clears the replaced event's wasted-event name, so its callback does
				// not fire for an event that was superseded.
				playingAudioSources[index].Kill( BalanceHardcoded.BALANCE_MUSIC_EVENT_FADE_OUT, true );
				break;
			}
		}

		//
		// Silence music.
		//

		tweens.Add( musicScoreMixerParent.audioMixer.DOSetFloat( musicScoreMixerParent.name + "Vol", BalanceHardcoded.BALANCE_MIN_VOL_VALUE, BalanceHardcoded.BALANCE_MUSIC_SCORE_FADE_OUT ).SetEase( Ease.InCubic ) );

		//
		// Search.
		//

		for( int index=0; index<musicEventList.Count; ++index  )
		{
			// The score has already been faded down even if no clip matches here. It stays down
			// until ResumeScore runs.
			if( musicEventList[index].name.Equals(_clipId) )
			{				
				GameObject go = Instantiate( audioSourcePlayerPrefab );
				// The player receives a free event group and the optional event name it broadcasts
				// when it becomes Wasted.
				go.GetComponent<AudioSourcePlayer>().Initialize(AudioSourceType.MusicEvent, GetFreeMixer( AudioSourceType.MusicEvent ), musicEventList[index], _looped, _overrideDefaultFadeInTime, _onAudioSourceWastedEvent );

				playingAudioSources.Add( go.GetComponent<AudioSourcePlayer>() );
				return;
			}
		}

		Utils.LogRed("PlayEvent() file not found!");
	}

	public void KillScore( string _clipId, float _overrideDefaultKillTime=-1.0f )
	{
		//
		// Override kill time.
		//

		if( _overrideDefaultKillTime < 0.0f )
			_overrideDefaultKillTime = BalanceHardcoded.BALANCE_MUSIC_SCORE_FADE_OUT;

		//
		// Empty - kill all.
		//

		if( 0 == _clipId.Length )
		{
			// An empty id fades out every playing score, not just the first.
			for( int index=0; index<playingAudioSources.Count; ++index  )
			{
				if( playingAudioSources[index].GetSourceType() == AudioSourceType.MusicScore && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
				{				
					// Passing false keeps each player's wasted-event name, so it still fires once
					// the fade ends.
					playingAudioSources[index].Kill( _overrideDefaultKillTime, false );
				}
			}

			return;
		}

		//
		// Kill by clip.
		//

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			// Only the first playing score with this name is killed.
			if( playingAudioSources[index].GetSourceName().Equals(_clipId) && playingAudioSources[index].GetSourceType() == AudioSourceType.MusicScore && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{			
				playingAudioSources[index].Kill( _overrideDefaultKillTime, false );
				break;
			}
		}
	}

	//

	public void KillEvent( string _clipId, float _overrideDefaultKillTime=-1.0f  )
	{
		//
		// Override kill time.
		//

		if( _overrideDefaultKillTime < 0.0f )
			_overrideDefaultKillTime = BalanceHardcoded.BALANCE_MUSIC_EVENT_FADE_OUT;

		//
		// Empty - kill all.
		//

		if( 0 == _clipId.Length )
		{
			for( int index=0; index<playingAudioSources.Count; ++index  )
			{
				if( playingAudioSources[index].GetSourceType() == AudioSourceType.MusicEvent && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
				{				
					playingAudioSources[index].Kill( _overrideDefaultKillTime, false );
				}
			}

			return;
		}

		//
		// Kill by clip.
		//

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			if( playingAudioSources[index].GetSourceName().Equals( _clipId ) && playingAudioSources[index].GetSourceType() == AudioSourceType.MusicEvent && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{			
				playingAudioSources[index].Kill( _overrideDefaultKillTime, false );
				break;
			}
		}

		// Reached only for a named id, because the kill-all branch returns before this line. So
		// KillEvent("") leaves the score ducked.
		ResumeScore();
	}

	//

    public void KillSfx( string _clipId, float _killTime=-1.0f )
	{
		// Negative values, including the -1 default, take Kill's instant branch and stop the sound
		// at once.
		if( _killTime < 0 )
		{
			_killTime = 0.0f;
		}

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			// Matches clip names across every kind, not only sfx, and stops only the first tracked
			// player with that name, whatever its state.
			if( playingAudioSources[index].GetSourceName().Equals(_clipId))
			{
				playingAudioSources[index].Kill( _killTime, false );
				return;
			}
		}
	}

	//

	public void ResumeScore()
	{
		// Fades the score parent group back to the maximum. A score that was killed is not
		// restarted.
		tweens.Add( musicScoreMixerParent.audioMixer.DOSetFloat( musicScoreMixerParent.name + "Vol", BalanceHardcoded.BALANCE_MAX_VOL_VALUE, BalanceHardcoded.BALANCE_MUSIC_SCORE_FADE_IN ).SetEase( Ease.OutQuad ) );
	}

	//

	public void PlayScore( string _clipId, float _overrideDefaultFadeInTime=-1.0f )
	{
		//
		// Override fade-in time.
		//

		if( _overrideDefaultFadeInTime < 0 )
		{
			_overrideDefaultFadeInTime = BalanceHardcoded.BALANCE_MUSIC_SCORE_FADE_IN;
		}

		//
		// If already playing, return.
		//

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			if( playingAudioSources[index].GetSourceName().Equals(_clipId) && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{
				return;
			}
		}

		//
		// Search and kill any playing source.
		//

		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			if( playingAudioSources[index].GetSourceType() == AudioSourceType.MusicScore && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{
				// The single-argument Kill keeps the old score's wasted-event name.
				playingAudioSources[index].Kill( BalanceHardcoded.BALANCE_MUSIC_SCORE_FADE_OUT );
				break;
			}
		}

		//
		//
		// Search and spawn a new one.
		//

       for( int index=0; index<musicScoreList.Count; ++index  )
		{
			if( musicScoreList[index].name.Equals(_clipId) )
			{				
				GameObject go = Instantiate( audioSourcePlayerPrefab );
				// Scores are always looped, so the player keeps them alive until they are killed.
				go.GetComponent<AudioSourcePlayer>().Initialize(AudioSourceType.MusicScore, GetFreeMixer( AudioSourceType.MusicScore ), musicScoreList[index], true, _overrideDefaultFadeInTime );

				playingAudioSources.Add( go.GetComponent<AudioSourcePlayer>() );
				return;
			}
		}

		Utils.LogRed("PlayScore() file not found!");
	}

	//

	public bool SfxPlaying( string _clipId )
	{
		for( int index=0; index<playingAudioSources.Count; ++index  )
		{
			// Checks sources of every kind by clip name, not only sfx.
			if( playingAudioSources[index].GetSourceName().Equals(_clipId) && playingAudioSources[index].GetSourceState() == AudioSoureState.Playing )
			{
				return true;
			}
		}

		return false;
	}

	public void PlaySfxOneInstance( string _clipId )
	{
		if( 0 == _clipId.Length )
		{
			return;
		}

		//

		if( SfxPlaying( _clipId) )
		{
			// A clip already in the Playing state is not started twice. A copy that is still
			// fading out does not block a new one.
			return;
		}

		//
		// Search a clip with such name and play with no looping.
		//

		for( int index=0; index<sfxList.Count; ++index  )
		{
			if( sfxList[index].name.Equals(_clipId) )
			{				
				GameObject go = Instantiate( audioSourcePlayerPrefab );
				go.GetComponent<AudioSourcePlayer>().Initialize(AudioSourceType.Sfx, GetFreeMixer( AudioSourceType.Sfx ), sfxList[index], false, 0 );

				playingAudioSources.Add( go.GetComponent<AudioSourcePlayer>() );
				return;
			}
		}

		Utils.LogRed("PlaySfx() file not found!");
	}

	public void PlaySfx( string _clipId )
	{
	    // A one-argument call binds to this overload rather than to the one with an optional flag.
	    // So PlaySfx(id) restarts by default, while the two-argument form defaults to false.
	    PlaySfx(_clipId, true);
	}

	public void PlaySfx( string _clipId, bool _restartIfPlaying=false )
	{
		//
		// If no clip id is given, exit silently.
		//

		if( 0 == _clipId.Length )
		{
			return;
		}

		//

		if( _restartIfPlaying )
		{
			// The first tracked player with this name is stopped instantly before a fresh one is
			// spawned.
			KillSfx( _clipId );
		}

		//
		// Search a clip with such name and play with no looping.
		//

		for( int index=0; index<sfxList.Count; ++index  )
		{
			if( sfxList[index].name.Equals(_clipId) )
			{				
				GameObject go = Instantiate( audioSourcePlayerPrefab );
				go.GetComponent<AudioSourcePlayer>().Initialize(AudioSourceType.Sfx, GetFreeMixer( AudioSourceType.Sfx ), sfxList[index], false, 0 );

				playingAudioSources.Add( go.GetComponent<AudioSourcePlayer>() );
				return;
			}
		}

		Utils.LogRed("PlaySfx() file not found!");
	}

	//

	public void PlaySfxLooped( string _clipId, bool _restartIfPlaying=false )
	{
		//
		// If no clip id is given, exit silently.
		//

		if( 0 == _clipId.Length )
		{
			return;
		}

		//

		if( _restartIfPlaying )
		{
			KillSfx( _clipId );
		}

		//
		// Search a clip with such name and play it looped.
		//

		for( int index=0; index<sfxList.Count; ++index  )
		{
			if( sfxList[index].name.Equals(_clipId) )
			{				
				GameObject go = Instantiate( audioSourcePlayerPrefab );
				// A looped sfx keeps playing until KillSfx is called with its name.
				go.GetComponent<AudioSourcePlayer>().Initialize(AudioSourceType.Sfx, GetFreeMixer( AudioSourceType.Sfx ), sfxList[index], true, 0 );

				playingAudioSources.Add( go.GetComponent<AudioSourcePlayer>() );
				return;
			}
		}

		Utils.LogRed("PlaySfx() file not found!");
	}
	
	//
	// Update.
	//
	
	void Update()
	{
		//
		// Check for dying audio sources. 
		// Note: we restart each time since we're modifying the ilst.
		//
		
		while( true )
		{
			// With n wasted players, the outer loop makes n+1 passes; the last pass finds nothing
			// and exits.
			bool noSourcesToDestroy = true;
			
			for( int index=0; index<playingAudioSources.Count; ++index  )
			{
				if( playingAudioSources[index].GetSourceState() == AudioSoureState.Wasted )
				{
					// Removes the player's GameObject. Its OnDestroy then stops the source and
					// kills its tweens.
					playingAudioSources[index].Destroy();
					playingAudioSources.RemoveAt( index );
					
					noSourcesToDestroy = false;
					break;
				}
			}
			
			if( noSourcesToDestroy )
				break;
		}
	}

	//
	// Private methods.
	//

	private void KillTweens()
	{
		for( int index = 0; index < tweens.Count; ++index )
		{
			tweens[ index ].Kill();
		}

		tweens.Clear();
	}

	void OnDestroy()
	{
		// Stops the fades started here, so they no longer write to the mixer after this object is
		// gone.
		KillTweens();
	}
}
