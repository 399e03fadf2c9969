// Stand-in for the Unity engine (UnityEngine): input, time, screen, application, scene loading,
// PlayerPrefs, Debug and the enums that the scripts name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    // Touches and the Fire1 button, as the host sets them for each frame.
    public static class Input
    {
        private static Touch[] current = new Touch[0];
        private static bool fire1, fire1Before;

        internal static void Set(Touch[] touches, bool fire1Now)
        {
            current = touches;
            fire1Before = fire1;
            fire1 = fire1Now;
        }

        public static Touch[] touches { get { return current; } }
        /// <summary>
        /// Any name other than "Fire1" gives false in this stub, unlike Unity, which throws for a
        /// button that is not set up.
        /// </summary>
        public static bool GetButton(string name) { return name == "Fire1" && fire1; }
        public static bool GetButtonDown(string name) { return name == "Fire1" && fire1 && !fire1Before; }
        public static bool GetButtonUp(string name) { return name == "Fire1" && !fire1 && fire1Before; }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float time { get; private set; }
        internal static int frameCount;

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            smoothDeltaTime = frameCount == 0 ? dt : smoothDeltaTime * 0.8f + dt * 0.2f;
            time += dt;
            frameCount++;
        }

        internal static void Reset() { deltaTime = smoothDeltaTime = time = 0; frameCount = 0; }
    }

    // The portrait size that GamePlay gives GameAreaHandler.
    public static class Screen
    {
        public static int width { get { return 640; } }
        public static int height { get { return 960; } }
    }

    public enum RuntimePlatform { WindowsEditor, WindowsWebPlayer, OSXWebPlayer, LinuxPlayer }

    public class AsyncOperation
    {
        internal string sceneName;
        internal bool additive;
        internal int requestFrame;
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        // This stand-in player's own platform: never an editor or a web player.
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static AsyncOperation LoadLevelAsync(string name) { return Load(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Load(name, true); }

        // Finishes on the next frame with an empty scene.
        private static AsyncOperation Load(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation { sceneName = name, additive = additive, requestFrame = Time.frameCount };
            Engine.loads.Add(op);
            return op;
        }
    }

    // Kept as "key=value" lines in a plain text file.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        private static Dictionary<string, string> Values()
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                if (File.Exists(EngineHost.PlayerPrefsPath))
                    foreach (string line in File.ReadAllLines(EngineHost.PlayerPrefsPath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            return Values().TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return Values().TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { Values()[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values()[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values()) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(EngineHost.PlayerPrefsPath, lines);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, where a release player gives false.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Engine.Log(Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogWarning(object message) { Engine.Log("Warning: " + message); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
    }

    public enum FullScreenMovieControlMode { CancelOnInput }
    public enum FullScreenMovieScalingMode { AspectFit }

    // No video device here: a movie returns at once.
    public static class Handheld
    {
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { }
    }

    public enum CameraClearFlags { SolidColor = 2, Nothing = 4 }
    public enum TextureFormat { RGBA32 = 4 }
}
