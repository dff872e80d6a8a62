/*
 * Serializable record for one recent project: its name, last write time, thumbnail and project
 * file paths, plus VIP and Commercial values.
 */
using System;

namespace PeldaRel.UI.Home
{
    [Serializable]
    class RecentProjectData
    {
        public string Name { get; set; }
        public DateTime WriteTime { get; set; }
        public string ThumbnailFilePath { get; set; }
        public int VIP { get; set; }
        public string Commercial { get; set; }
        public string ProjectFilePath { get; set; }
    }
}
