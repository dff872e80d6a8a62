/*
 * Holds a four-part program version in static properties and formats it as
 * Major.Junior.Minor.Build followed by the build type.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PeldaRel.Common
{
    public class VersionInfo 
    {
        public static int Major { get; set; }
        public static int Junior { get; set; }
        public static int Minor { get; set; }
        public static int Build { get; set; }
        public static string BuildType { get; set; }

        public static string GetVersionInfo()
        {
            // A Major of 0 is treated as not yet set, so AM3D.program.ensureProgramVersion is
            // called before formatting.
            if (Major == 0)
            {
                AM3D.program.ensureProgramVersion();
            }
            // The BuildType text is then replaced with the fixed label 正式版, so the raw build type
            // never appears in the result.
            return $"{Major}.{Junior}.{Minor}.{Build} {BuildType}".Replace(BuildType, "正式版");
        }
        public static void SetVersionInfo(int major, int junior, int minor, int build, string buileType)
        {
            VersionInfo.Major = major;
            VersionInfo.Junior = junior;
            VersionInfo.Minor = minor;
            VersionInfo.Build = build;
            VersionInfo.BuildType = buileType;
        }
        
    }
}
