using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The player in a temporary persistentDataPath, driven by the commands a user would type.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "bikegame-" + Guid.NewGuid().ToString("N"));
    public readonly Player Player = new Player();

    /// <summary>Past the first launch (PlayFirstTime 4) unless told otherwise.</summary>
    public Game(int playFirstTime = 4, int completedTracks = 0)
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("BIKE_DATA_PATH", Dir);
        Player.ResetStatics(typeof(Settings).Assembly);
        Settings.Instance.PlayFirstTime = playFirstTime;
        Settings.Instance.NumCompletedTracks = completedTracks;
        Settings.Instance.Write();
    }

    public Game Start()
    {
        Player.Start();
        return this;
    }

    /// <summary>Runs the commands and returns the screen after the last one.</summary>
    public string Do(params string[] commands)
    {
        foreach (string c in commands)
            Assert.Null(Player.Run(c));
        return Player.Screen();
    }

    /// <summary>The point to tap for an object on the screen, read off the printout.</summary>
    public string TapOn(string what)
    {
        string line = Player.Screen().Split('\n').First(l => l.Contains(what) && l.Contains("@"));
        string[] xy = line.Substring(line.LastIndexOf('@') + 1).Split(',');
        return "tap " + xy[0] + " " + xy[1].Trim();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("BIKE_DATA_PATH", null);
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
