/*
 * Static helpers for logging, ancestor lookup by tag and full-screen movie playback. The three log
 * methods format with string.Format and write only in debug builds, filtered by a fixed level that
 * lets every message through.
 */
using UnityEngine;
using System.IO;

public static class Utils
{
	/// <summary>
	/// Order matters: a message is written when logLevel is at or below the message's own level, so
	/// NONE would suppress all of them.
	/// </summary>
	private enum LogLevel { ALL, LOG, WARNING, ERROR, NONE };
	static private LogLevel logLevel = LogLevel.ALL;
	
	static public void Log(string fmt, params object []list) 
	{
		if (Debug.isDebugBuild) 
		{
			if (logLevel <= LogLevel.LOG) {
				Debug.Log(string.Format(fmt, list));
			}
		}
	}

    static public void LogWarning(string fmt, params object[] list)
	{
		if (Debug.isDebugBuild) 
		{
			if (logLevel <= LogLevel.WARNING) {
				Debug.LogWarning(string.Format(fmt, list));
			}
		}
	}

    static public void LogError(string fmt, params object[] list)
	{
		if (Debug.isDebugBuild) 
		{
			if (logLevel <= LogLevel.ERROR) {
				Debug.LogError(string.Format(fmt, list));
			}
		}
	}
	
	/// <summary>
	/// Only ancestors are searched, nearest first, and null is returned when none carries the tag.
	/// </summary>
	static public GameObject FindParentWithTag(GameObject obj, string tag) 
	{
		Transform t = obj.transform.parent;
		while (t != null) 
		{
			if (t.tag == tag) 
			{
				return t.gameObject;
			}
			t = t.transform.parent;
		}
		return null;
	}

	static public void PlayMovie(string relativePath, Color background)
	{
		string filepath = Application.streamingAssetsPath + "/" + relativePath;
		
		if(!File.Exists (filepath))
		{
			LogError("Cannot find movie file: {0}", filepath);
		}
		
		Log("Playing file {0}", filepath);
		string prefix = string.Empty;
		// Playback comes from the StreamingAssets folder, ends on any input, and uses aspect-fit
		// scaling.
		Handheld.PlayFullScreenMovie(prefix + filepath, background, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        Log("Done playing file {0}", filepath);
    }
}
