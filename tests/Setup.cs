// Test setup: one test at a time (the engine stand-in is one static world), PlayerPrefs in a fresh
// temp folder, and GameTest, the base of the job tests, which starts each test from a fresh world.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
    [ModuleInitializer]
    internal static void PointDataPathAtTempFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
    }
}

/// <summary>xunit makes one instance per test, so every test starts after PlayerLoop.Reset().</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerLoop.Reset();
    }
}
