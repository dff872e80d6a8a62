using System;
using System.Collections;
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
