using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, each run with its own PlayerPrefs file.
static class Play
{
    public static GameHost Start(Action setPrefs = null, bool newFile = true)
    {
        if (newFile)
        {
            var file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
        }
        setPrefs?.Invoke();
        var host = new GameHost(1);
        host.RunStartup();
        return host;
    }

    // A player who has done the tutorial
    public static GameHost Game(Action setPrefs = null)
    {
        var host = Start(() => { PlayerPrefs.SetInt("forceTutorial", 0); setPrefs?.Invoke(); });
        host.Execute("tap Play");
        return host;
    }
}
