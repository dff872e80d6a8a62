using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global player, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of the tests that need the player: each starts from an empty scene.</summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest() { PlayerLoop.Reset(); }
    public void Dispose() { PlayerLoop.Reset(); }

    /// <summary>Runs the routine on a CoroutineProcessor until it ends.</summary>
    protected static void Run(IEnumerator routine, float timeout = 10f)
    {
        var host = CoroutineProcessor.Begin(routine, "test");
        Assert.True(PlayerLoop.RunUntil(() => !host, timeout), "the routine did not end in time");
    }
}

/// <summary>The tests run the program in a temporary working folder, so that no run writes its logs into the checkout.</summary>
static class TestWorkingFolder
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Enter()
    {
        var dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.CurrentDirectory = dir;
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
