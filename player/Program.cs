// The start: does the host's part and no more. It instantiates the game's first object, as
// Unity's first scene would, then runs frames at 30 a second and feeds them the input of the
// commands read from standard input, one a line:
//   tap [X Y]                   a touch and the Fire1 button (the screen's centre by default)
//   swipe up|down|left|right    a touch that travels 200 pixels over a few frames
//   wait SECONDS                frames with no input
//   quit                        the end (also at the end of input)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
    const float FrameTime = 1f / 30;

    static string lastLine;
    static int repeats;

    static void Main()
    {
        EngineHost.PlayerPrefsPath = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.txt");
        EngineHost.LogSink = Print;
        UnityEngine.Object.Instantiate(Resources.Load(AppSettings.MIXARTGAME_PREFAB));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            if (words[0] == "tap")
            {
                Vector2 at = words.Length == 3 ? new Vector2(Number(words[1]), Number(words[2])) : new Vector2(Screen.width / 2, Screen.height / 2);
                Frame(TouchPhase.Began, at, Vector2.zero, true);
                Frame(TouchPhase.Ended, at, Vector2.zero, false);
            }
            else if (words[0] == "swipe" && words.Length == 2 && "up down left right".Contains(words[1]))
            {
                Vector2 step = words[1] == "up" ? new Vector2(0, 50) : words[1] == "down" ? new Vector2(0, -50) : words[1] == "left" ? new Vector2(-50, 0) : new Vector2(50, 0);
                Vector2 at = new Vector2(Screen.width / 2, Screen.height / 2);
                Frame(TouchPhase.Began, at, Vector2.zero, false);
                for (int i = 0; i < 4; i++)
                {
                    at += step;
                    Frame(TouchPhase.Moved, at, step, false);
                }
                Frame(TouchPhase.Ended, at, Vector2.zero, false);
            }
            else if (words[0] == "wait" && words.Length == 2)
            {
                for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 0; frames--)
                {
                    EngineHost.SetInput(new Touch[0], false);
                    EngineHost.RunFrame(FrameTime);
                }
            }
            else
            {
                Print("Unknown command: " + line);
            }
        }
        EngineHost.Quit();
        Print(null);
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Frame(TouchPhase phase, Vector2 position, Vector2 delta, bool fire1)
    {
        Touch touch = new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta, deltaTime = FrameTime, tapCount = 1 };
        EngineHost.SetInput(new[] { touch }, fire1);
        EngineHost.RunFrame(FrameTime);
    }

    // Identical lines in a row are printed once, with their count.
    static void Print(string line)
    {
        if (line == lastLine && line != null)
        {
            repeats++;
            return;
        }
        if (repeats > 0) Console.WriteLine("  (the line above {0} more times)", repeats);
        if (line != null) Console.WriteLine(line);
        lastLine = line;
        repeats = 0;
    }
}
