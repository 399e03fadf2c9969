/*
 * Persists the music and sound-effect volumes in PlayerPrefs, each defaulting to 1.0 when unset.
 * Reset writes 1.0 to both.
 */
using System;
using UnityEngine;

[Serializable]
public class VolumeState
{
	public VolumeState()
	{
	}

	// Music volume (float)
	public float GetMusicVolume()
	{
		return PlayerPrefs.GetFloat("MusicVolume", 1.0f);
	}

	public void SetMusicVolume(float v)
	{
		PlayerPrefs.SetFloat("MusicVolume", v);
	}

	// SFX volume (float)
	public float GetSfxVolume()
	{
		return PlayerPrefs.GetFloat("SfxVolume", 1.0f);
	}

	public void SetSfxVolume(float v)
	{
		PlayerPrefs.SetFloat("SfxVolume", v);
	}

	public void Reset()
	{
		SetMusicVolume(1.0f);
		SetSfxVolume(1.0f);
	}
}
