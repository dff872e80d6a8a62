using System;
using Evravel.AnimizRest;

namespace PeldaRel
{
    /// <summary>
    /// The program's servers. The asset service's address is a setting: the command-line option
    /// "-assethost URL", else the environment variable PELDAREL_ASSET_HOST, else the default. The
    /// fixed addresses of the other services (update check, notices, default font) go to that host
    /// too when it is given.
    /// </summary>
    public static class NetworkMgr
    {
        public static bool isReady { get; private set; }

        /// <summary> The host of the setting; null when none was given. </summary>
        public static string Host;

        /// <summary> The address on the host of the setting, else the address itself. </summary>
        public static string At(string url) => Host == null ? url : Host + new Uri(url).PathAndQuery;

        public static void Init()
        {
            var host = Environment.GetEnvironmentVariable("PELDAREL_ASSET_HOST");
            var args = Environment.GetCommandLineArgs();
            var i = Array.IndexOf(args, "-assethost");
            if (i >= 0 && i + 1 < args.Length) host = args[i + 1];
            if (!string.IsNullOrEmpty(host)) AnimizAsset.Host = Host = host.TrimEnd('/');
            // The downloader of the files, thumbnails and templates that the services name.
            DownloadMgr.init();
            isReady = true;
        }
    }
}
