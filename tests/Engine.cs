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

/// <summary>The local servers the tests start.</summary>
static class TestServers
{
    /// <summary>A port that nothing listens on now.</summary>
    internal static int FreePort()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>The services' replacement on a free port, serving content (its own content folder when null).</summary>
    internal static AssetServer.Server StartAssetServer(string content = null) =>
        new AssetServer.Server(FreePort(), content ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content"));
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
