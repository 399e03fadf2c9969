/*
 * Stores persistent flags and counters in PlayerPrefs under fixed keys, and each getter falls back
 * to 0 when a key is unset. Setters only change PlayerPrefs. Save writes them to disk and logs any
 * exception instead of throwing.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class GameState : MonoBehaviour
{
	public VolumeState volume;

	public void Save()
	{
		try
		{
			PlayerPrefs.Save();
		}
		catch (Exception e)
		{
			Debug.LogError("Error while saving game state: "+e.ToString());
		}
	}
	
	public void Reset()
	{
		Debug.Log("===> PlayerPrefs RESET!"); 
		PlayerPrefs.SetInt("FirstGame",0);
		PlayerPrefs.SetInt("MaxLevelUnlocked",0);
		PlayerPrefs.SetInt("TotalKilledEnemies",0);
		SelraVanFSM.gameState.isUnlocked = false;
	}

	void Update()
	{
	}

	public bool isUnlocked { 
		get { return PlayerPrefs.GetInt("Unlock", 0) == 1; } 
		set { PlayerPrefs.SetInt("Unlock", value ? 1 : 0); }
	}
	public bool isFirstGame()
	{
		return (PlayerPrefs.GetInt("FirstGame", 0) == 0);
	}
	public void firstGameStarted()
	{
		PlayerPrefs.SetInt("FirstGame", 1);
	}
	public int getMaxLevelUnlocked()
    {
        return PlayerPrefs.GetInt("MaxLevelUnlocked", 0);
    }
    public void setMaxLevelUnlocked(int v)
    {
		Debug.Log("PREF: "+v); 
        // Only raises the stored value. Storing 5 and then 3 leaves 5, so replaying an earlier
        // level never lowers progress.
        if (v > PlayerPrefs.GetInt("MaxLevelUnlocked", 0))
        {
            PlayerPrefs.SetInt("MaxLevelUnlocked", v);
        }
    }
    //--------------------------------------------------------------	  
    public int getTotalKilledEnemies()
    {
        return PlayerPrefs.GetInt("TotalKilledEnemies", 0);
    }	
    public void addTotalKilledEnemies(int num)
    {
		// Adds to the stored total, e.g. 120 stored plus 7 gives 127.
		int total = PlayerPrefs.GetInt("TotalKilledEnemies", 0) + num;
		PlayerPrefs.SetInt("TotalKilledEnemies", total);
    }	
}
