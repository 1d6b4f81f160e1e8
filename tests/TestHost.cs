using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Points PlayerPrefs at a temporary file for the test class and runs the player as the host does.
/// </summary>
public class TestHost : IDisposable
{
    readonly string _prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");

    public TestHost()
    {
        Application.isPlaying = true;
        PlayerLoop.RethrowExceptions = true;
        PlayerPrefs.FilePath = _prefsFile;
        Resources.RootPath = Path.Combine(RepoRoot(), "Assets", "Data", "Resources");
    }

    static string RepoRoot([CallerFilePath] string thisFile = "")
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(thisFile));
    }

    public void Dispose()
    {
        File.Delete(_prefsFile);
    }

    /// <summary>
    /// Runs frames until the condition holds, failing after the given seconds of game time.
    /// </summary>
    public static void RunUntil(Func<bool> condition, float seconds)
    {
        float waited = 0f;
        while (!condition())
        {
            Assert.True(waited < seconds, "timed out");
            PlayerLoop.RunFrame();
            waited += PlayerLoop.FrameStep;
        }
    }
}
