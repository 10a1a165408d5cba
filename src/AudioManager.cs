using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

#region AudioSource
/// <summary>
/// Wraps a clip with its own volume and remembers the source it last played in, so stop() can halt
/// that source. Playing again overwrites that reference.
/// </summary>
[Serializable]
public class MyAudioClip
{
	public AudioClip clip;
	public AudioSource currentAudioSource = null;
	public float volume = 1;

	/// <summary>
	/// Effects are skipped entirely while FXMute is set, and also when all FX sources are busy.
	/// </summary>
	public void FXPlay()
	{
		AudioManager.instance.playInFreeAudioSource( this, AudioManager.instance.FXAudioSources, volume, false, AudioManager.instance.FXMute );
	}
	
	/// <summary>
	/// Looped play uses the looped source list and is skipped while musicMute is set.
	/// </summary>
	public void LoopedPlay()
	{
		AudioManager.instance.playInFreeAudioSource( this, AudioManager.instance.LoopedAudioSource, volume, true, AudioManager.instance.musicMute );
	}

	/// <summary>
	/// Stops whatever the remembered source is playing now, which may be another clip if that
	/// source was reused after this one ended.
	/// </summary>
	public void stop()
	{
		if ( currentAudioSource != null )
		{
			currentAudioSource.Stop();
		}
	}
}


/// <summary>
/// Singleton that owns pools of AudioSources added to its own GameObject and the saved mute flags.
/// </summary>
public class AudioManager : MonoBehaviour 
{
	public static AudioManager instance;
	private Camera audioCamera; 

	public int MAX_AUDIOSOURCES = 3;	//each source can loop sounds
	public List<AudioSource> LoopedAudioSource;	//only a couple of audio sources are needed, since we'll cross fade sounds
	public List<AudioSource> FXAudioSources;	//only a couple of audio sources are needed, since these sounds are not looped - and thus no crossfading

	//ui
	public MyAudioClip baseButton;
	public MyAudioClip dialogOpen;
	public MyAudioClip dialogClose;

	//selection mode
	public MyAudioClip movingCards;

	//board play
	public MyAudioClip pickBall;
	public MyAudioClip swapBall;
	public MyAudioClip releaseBall;
	public MyAudioClip ballAppears;
	public MyAudioClip moveBallsDown;
	public MyAudioClip combinationCollapse;
	public MyAudioClip combinationReward;
	public MyAudioClip eachMiniBallTowardsPlayer;
	public MyAudioClip goalKeeperChangeValue;
	public MyAudioClip fieldRotating;
	public MyAudioClip airMovementInverted;

	//end of the day
	public MyAudioClip victory; //we're particly assuming the team would win the match - not a perfect solution, but in terms of ux this is fine
	public MyAudioClip defeat;

	//when opponent scores there's a combination of award lost goals + goal
	public MyAudioClip opponentGoal;

	public MyAudioClip powerUpGoalKeeper;
	public MyAudioClip powerUpShot;
	public MyAudioClip powerUpDefense;

	public MyAudioClip matchStart;

	//pre-match selection
	public MyAudioClip cardZooming;
	public MyAudioClip comboCounterUp;
	public MyAudioClip comboLabelDisappear;
	public MyAudioClip ballBarUp;
	public MyAudioClip ballBarDown;

	//ending phase
	public MyAudioClip goal;
	public MyAudioClip miss;

	public MyAudioClip M_MenuMusic;
	public MyAudioClip M_MatchMusic; 

	public MyAudioClip M_BaseAmbientMusic;
	public MyAudioClip M_MexicanWave; 
	public MyAudioClip M_Cheers; 
	public MyAudioClip M_Cheers2;
	public MyAudioClip M_Horns;
	public Coroutine secondayAmbientCoroutine;

	public bool musicMute = false;
	public bool FXMute = false;

	/// <summary>
	/// A second instance destroys itself, so the first one loaded stays the only instance.
	/// </summary>
	void Awake ()
	{
		if ( instance != null )
		{
			Destroy( gameObject );
		}
		else
		{
			instance = this;
		}
	}

	void Start()
	{
		// The FX list is rebuilt here, but the looped list is appended to, so any sources assigned
		// in the inspector stay in it. With MAX_AUDIOSOURCES = 3 that gives 3 FX sources and at
		// least 3 looped sources.
		FXAudioSources = new List<AudioSource>( MAX_AUDIOSOURCES );

		for ( int i = 0; i < MAX_AUDIOSOURCES; i++ )
		{
			FXAudioSources.Add( gameObject.AddComponent<AudioSource>() );
			LoopedAudioSource.Add( gameObject.AddComponent<AudioSource>() );
		}

		//init audio prefs
		if ( !PlayerPrefs.HasKey( "MusicMute" ) )
		{
			PlayerPrefs.SetInt( "MusicMute", 0 );
			musicMute = false;
		}
		else
		{
			if ( PlayerPrefs.GetInt( "MusicMute" ) == 1 )
				musicMute = true;
			else
				musicMute = false;
		}
		
		if ( !PlayerPrefs.HasKey( "SoundMute" ) )
		{
			PlayerPrefs.SetInt( "SoundMute", 0 );
			FXMute = false;
		}
		else
		{
			if ( PlayerPrefs.GetInt( "SoundMute" ) == 1 )
				FXMute = true;
			else
				FXMute = false;
		}
	}
	
	/// <summary>
	/// Takes the first source that is not playing. When every source is busy, or muted is true, the
	/// call does nothing and the clip's source reference keeps its old value.
	/// </summary>
	public void playInFreeAudioSource( MyAudioClip myClip, List<AudioSource> audioSourceList, float volume, bool looped, bool muted )
	{
		if ( muted == false )
		{
			foreach( AudioSource audioSource in audioSourceList )
			{
				if ( audioSource.isPlaying == false )
				{
					audioSource.clip = myClip.clip;
					audioSource.loop = looped;
					myClip.currentAudioSource = audioSource;
					audioSource.volume = volume;
					audioSource.Play();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Sets every looped source, playing or not, so a clip started later uses the volume passed to
	/// playInFreeAudioSource instead.
	/// </summary>
	public void SetMusicVolume( float volume )
	{
		foreach( AudioSource audioSource in LoopedAudioSource )
		{
			audioSource.volume = volume;
		}
	}
	
	/*
	 * Mandar un mute|Solo se debe llamar en las opciones
	 */
	public void MuteMusic() 
	{
		musicMute = true;
		PlayerPrefs.SetInt( "MusicMute", 1 );
		foreach ( AudioSource audioSource in LoopedAudioSource ) 
		{
			audioSource.volume = 0; 
		}
	}
	
	/*
	 * Mandar un mute|Solo se debe llamar en las opciones
	 */
	public void MuteSounds() 
	{
		FXMute = true;
		PlayerPrefs.SetInt( "SoundMute", 1 );
		foreach ( AudioSource audioSource in FXAudioSources ) 
		{
			audioSource.volume = 0; 
		}
	}
	
	/*
	 * Mandar un unmute|Solo se debe llamar en las opciones
	 */
	public void UnmuteMusic() 
	{
		musicMute = false;
		PlayerPrefs.SetInt( "MusicMute", 0 );
		foreach ( AudioSource audioSource in LoopedAudioSource ) 
		{
			audioSource.volume = 1; 
		}
	}
	
	/*
	 * Mandar un unmute|Solo se debe llamar en las opciones
	 */
	public void UnmuteSounds() 
	{
		FXMute = false;
		PlayerPrefs.SetInt( "SoundMute", 0 );
		foreach ( AudioSource audioSource in FXAudioSources) 
		{
			audioSource.volume = 1;
		}
	}

	public void StartRandomSecondaryAmbientSounds()
	{
		// Started by name so that the string-based StopCoroutine below can stop it. The stored
		// Coroutine is not used to stop it.
		secondayAmbientCoroutine = StartCoroutine( "playSecondaryAmbientSounds" );
	}

	public void StopRandomSecondaryAmbientSounds()
	{
		StopCoroutine( "playSecondaryAmbientSounds" );
	}

	/// <summary>
	/// Plays one of four crowd clips picked at random, then waits for that clip's length plus 6 to
	/// 12 seconds. For a 4 s clip that is 10 to 16 s between starts. The loop never ends on its
	/// own.
	/// </summary>
	public IEnumerator playSecondaryAmbientSounds()
	{
		MyAudioClip secondaryClip = M_Cheers;

		while ( true )
		{
			// The int overload of Random.Range excludes the upper bound, so the result is always 0
			// to 3 and one of the cases always matches.
			int randomRumber = UnityEngine.Random.Range( 0, 4 );
			
			switch ( randomRumber )
			{
			case 0: secondaryClip = M_Cheers; break;
			case 1: secondaryClip = M_Cheers2; break;
			case 2: secondaryClip = M_Horns; break;
			case 3: secondaryClip = M_MexicanWave; break;
			}

			secondaryClip.FXPlay();
			yield return new WaitForSeconds( secondaryClip.clip.length + UnityEngine.Random.Range( 6f, 12f ) );
		}
	}
}
#endregion
