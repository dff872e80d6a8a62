/*
 * Collects the desktop, documents and downloads folders and the logical drives. The static paths
 * are read once per type, while each new instance queries the drives again.
 */
using System;

namespace PeldaRel.FIleBrowser
{
    class StorageInfoProvider
    {
        public static string DefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        public static string Documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public static string Downloads = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Downloads";
        public string desktop = DefaultFolder;
        public string documents = Documents;
        public string downloads = Downloads;
        public string[] drivers = Environment.GetLogicalDrives();
    }
}
