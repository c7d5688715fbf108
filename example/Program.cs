using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The host: builds the scene in code, runs Unity's frame loop at 60 frames a second
/// of game time and reads the typed commands of DESIGN.md from stdin.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        string data = null;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data")
            {
                data = args[i + 1];
            }
        }
        Boot(data);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line))
            {
                break;
            }
        }
        Host.Quit();
        PlayerPrefs.Save();
    }

    /// <summary>Sets the device folders and the services of this machine, builds the scene and runs its first frame.</summary>
    public static void Boot(string data)
    {
        data = data ?? Path.Combine(Path.GetTempPath(), "jellycopter-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Directory.CreateDirectory(Path.Combine(data, "cache"));
        Application.persistentDataPath = data;
        Application.temporaryCachePath = Path.Combine(data, "cache");
        if (Environment.GetEnvironmentVariable("JELLY_SETTINGS_DIR") == null)
        {
            Environment.SetEnvironmentVariable("JELLY_SETTINGS_DIR", Path.Combine(AppContext.BaseDirectory, "Data"));
        }
        NistDaytimeServer.Start();
        Scene.Build();
        Host.Frame(FrameTime);
    }

    public static void Wait(float seconds)
    {
        for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
        {
            Host.Frame(FrameTime);
        }
    }

    /// <summary>Runs one command; false on quit. An exception in a script prints like Unity's console and the loop goes on.</summary>
    public static bool Run(string line)
    {
        try
        {
            return Execute(line);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
            return true;
        }
    }

    private static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string argument = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "wait": Wait(Number(argument)); break;
            case "press": Touch(true); break;
            case "release": Touch(false); break;
            case "tap": Touch(true); Touch(false); break;
            case "hold": Touch(true); Wait(Number(argument)); Touch(false); break;
            case "click": Output.Report(Ui.Click(argument)); Host.Frame(FrameTime); break;
            case "drag": Output.Report(Ui.Drag(argument, words.Length > 2 ? Number(words[2]) : 0f)); Host.Frame(FrameTime); break;
            case "key": Host.PressKey(KeyCode.Escape); Host.Frame(FrameTime); break;
            case "net": Application.internetReachability = argument == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
            case "pause": Host.ApplicationPause(true); break;
            case "resume": Host.ApplicationPause(false); Host.Frame(FrameTime); break;
            case "screen": Console.Write(Ui.Describe()); break;
            case "world": Console.Write(Output.World()); break;
            case "prefs": Console.Write(Output.Prefs(words)); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        return true;
    }

    private static void Touch(bool down)
    {
        Host.SetMouseButton(down, new Vector3(540f, 960f, 0f));
        if (down)
        {
            Ui.PointerDownOnScreen();
        }
        Host.Frame(FrameTime);
    }

    private static float Number(string text)
    {
        return text == null ? 1f : float.Parse(text, CultureInfo.InvariantCulture);
    }
}
