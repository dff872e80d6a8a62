using System;
using Evravel.AnimizRest;

namespace PeldaRel
{
    /// <summary>
    /// The program's servers. The asset service's address is a setting: the command-line option
    /// "-assethost URL", else the environment variable PELDAREL_ASSET_HOST, else the default.
    /// </summary>
    public static class NetworkMgr
    {
        public static bool isReady { get; private set; }

        public static void Init()
        {
            var host = Environment.GetEnvironmentVariable("PELDAREL_ASSET_HOST");
            var args = Environment.GetCommandLineArgs();
            var i = Array.IndexOf(args, "-assethost");
            if (i >= 0 && i + 1 < args.Length) host = args[i + 1];
            if (!string.IsNullOrEmpty(host)) AnimizAsset.Host = host.TrimEnd('/');
            isReady = true;
        }
    }
}
