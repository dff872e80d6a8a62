/*
 * Plain data record for one font: source file, display name and a CN_Support flag, which starts
 * false.
 */
using UnityEngine;

public class UnityFontInfo
{
    public string SourceFile;
    public string DisplayName;
    public bool CN_Support = false;
}
