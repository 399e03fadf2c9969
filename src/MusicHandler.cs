/*
 * Plays the menu and game music with crossfades. Start creates one looping, silent AudioSource per
 * track name. SetCurrentMusic starts the chosen track and raises isFading. Update then raises that
 * track's fade level while lowering every other playing source until each reaches its limit. The
 * heard volume is the fade level times masterVolume, and a master-volume change is applied once no
 * fade runs.
 */
using System.Collections.Generic;

using UnityEngine;

public class MusicHandler : MonoBehaviour
{
	private Dictionary<string, AudioSource> sources;
	
	private List<string> audioClips;
	
	private Dictionary<string, float> volumes;
	private float fadeAmount;
	
	//For fading...
	private string currentMusic;
	private bool isFading;
	
	//For individual audio volume control
	protected float masterVolume;
	protected bool masterVolumeChanged;
	
	void Start()
	{
		fadeAmount = 2f;
		
		audioClips = new List<string>();
		audioClips.Add( AppSettings.MUSIC_MENU );
		audioClips.Add( AppSettings.MUSIC_GAME );

		float sfxVol = SelraVanFSM.gameState.volume.GetSfxVolume();
		masterVolume = SelraVanFSM.gameState.volume.GetMusicVolume();
		masterVolumeChanged = true;
		// The listener carries the sound-effects volume. Music sources set ignoreListenerVolume
		// when played, so only masterVolume scales them.
		AudioListener.volume = sfxVol;
			
		sources = new Dictionary<string, AudioSource>();
		
		volumes = new Dictionary<string, float>();
		
		AudioSource source;
		foreach( string filename in audioClips )
		{
			source = gameObject.AddComponent<AudioSource>();
			
			sources.Add( filename, source );
			source.mute = false;
			source.bypassEffects = false;
			
			source.playOnAwake = false;
			source.loop = true;
			source.priority = 128;
			source.volume = 0f;
			
			volumes.Add( filename, 0f );
			
			source.pitch = 1.0f;
		}
		
		isFading = false;
	}
	
	void Update()
	{
		if( isFading )
		{
			// The flag is cleared here and set again by any playing source still short of its
			// limit, so fading ends on the frame all sources settle. Pending master changes are
			// dropped because fade frames apply masterVolume directly.
			isFading = false;
			
			masterVolumeChanged = false;
			
			foreach( string name in sources.Keys )
			{
				if( sources[ name ].isPlaying )
				{
					
					if( name == currentMusic )
					{
						//Increase playing sound volume
						
						volumes[ name ] += fadeAmount * Time.deltaTime;
						
						if( volumes[ name ] >= 1.0f )
						{
							volumes[ name ] = 1.0f;
						}
						else
						{
							isFading = true;
						}
						
						sources[ name ].volume = volumes[ name ] * masterVolume;
					}
					else
					{
						//Decrease not current sound volume
						
						volumes[ name ] -= fadeAmount * Time.deltaTime;
						
						if( volumes[ name ] <= 0.0f )
						{
							volumes[ name ] = 0.0f;
							sources[ name ].Stop();
							// A faded-out source is stopped and its clip released, so
							// SetCurrentMusic loads it again from Resources next time.
							sources[ name ].clip = null;
						}
						else
						{
							isFading = true;
						}
						
						sources[ name ].volume = volumes[ name ] * masterVolume;
					}
				}
			}
		}
		else
		{
			if( masterVolumeChanged && currentMusic != null )
			{
				if( sources.ContainsKey( currentMusic ) )
				{
					if( sources[ currentMusic ].isPlaying )
					{
						sources[ currentMusic ].volume = volumes[ currentMusic ] * masterVolume;
					}
					
					masterVolumeChanged = false;
				}
			}
		}
	}
	
	public void SetCurrentMusic( string music )
	{
		if( music != null && sources.ContainsKey( music ) )
		{
			currentMusic = music;
			
			//Starting playing the current music when possible
			if( !sources[ currentMusic ].isPlaying )
			{
				sources[ currentMusic ].clip = (AudioClip)Resources.Load( currentMusic, typeof( AudioClip ) );
				sources[ currentMusic ].ignoreListenerVolume = true;
				sources[ currentMusic ].Play();
			}
		}
		else
		{
			// A null or unknown name leaves no current track, so the following fade lowers every
			// playing source to silence.
			currentMusic = null;
		}
		
		isFading = true;
	}
		
	public void StopOneSound( string music )
	{
		if( music != null && sources.ContainsKey( music ) )
		{
			currentMusic = music;
			sources[ currentMusic ].Stop();
		}
	}
	
	public void SetMasterVolume( float volume )
	{
		masterVolume = volume;
		masterVolumeChanged = true;
	}
	
}
