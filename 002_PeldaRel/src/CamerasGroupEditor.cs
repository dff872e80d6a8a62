/*
 * Empty class marked obsolete with the error flag, so any reference to it fails compilation.
 */
using UnityEngine;

[System.Obsolete("使用Camera module 下面的没内容替代所有", true)]
public class CamerasGroupEditor : editorbase
{
    
}
