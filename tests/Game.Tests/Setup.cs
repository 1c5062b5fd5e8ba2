using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh player for each test: no objects, no scenes, and prefs kept in a file of the test's own.</summary>
    public abstract class PlayerTest
    {
        protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs.json");

        protected PlayerTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
            PlayerPrefs.Reload();
            Engine.Reset();
            GameBootstrap.InitializeAll();
            GameBootstrap.Localization.CurrentLanguage = GameBootstrap.Localization.FallbackLanguage;
        }
    }
}
