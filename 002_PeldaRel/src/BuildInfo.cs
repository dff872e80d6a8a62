/*
 * Builds a version label by joining App.ApplicationName and Unity's Application.version with a
 * single space.
 */
using System;

public class BuildInfo
{

    public string Version { get; set; }

    public static string GetVersionInfo()
    {
        var appName = PeldaRel.AM3D.program.App.ApplicationName;
        var appVersion = UnityEngine.Application.version;
        return $"{appName} {appVersion}";
    }


}
