using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's sound effects: one clip for each AudioClipId, played once on the hub's AudioSource.
/// ACHIEVEMENT_UNLOCKED has no sound.
/// </summary>
public class AudioHub : MonoBehaviour
{
    private Dictionary<AudioClipId, AudioClip> clips;

    public void loadClips()
    {
        clips = new Dictionary<AudioClipId, AudioClip>();
        clips[AudioClipId.LEVEL_COMPLETE] = (AudioClip) Resources.Load(AppSettings.SFX_LEVEL_COMPLETE, typeof(AudioClip));
        clips[AudioClipId.TIMEUP] = (AudioClip) Resources.Load(AppSettings.SFX_TIMEUP, typeof(AudioClip));
        clips[AudioClipId.MATCH_OVER] = (AudioClip) Resources.Load(AppSettings.SFX_MATCH_OVER, typeof(AudioClip));
        clips[AudioClipId.POWERUP] = (AudioClip) Resources.Load(AppSettings.SFX_POWERUP, typeof(AudioClip));
        clips[AudioClipId.SFX_SLIDER] = (AudioClip) Resources.Load(AppSettings.SFX_SLIDER, typeof(AudioClip));
    }

    /// <summary>
    /// Plays at the effects volume: the source follows AudioListener.volume, which the effects
    /// slider sets.
    /// </summary>
    public void play(AudioClipId id)
    {
        AudioClip clip;
        if (clips.TryGetValue(id, out clip))
        {
            audio.PlayOneShot(clip);
        }
    }
}
