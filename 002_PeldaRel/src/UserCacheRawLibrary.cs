/*
 * Points a CustomFolderLibrary at the "raw" folder inside the application's temp cache folder.
 */
using System;
using System.IO;
/// <summary>
/// 使用本地缓存时的依赖
/// </summary>
public class UserCacheRawLibrary : CustomFolderLibrary
{

    protected override string GetCustomFolder()
    {
        return Path.Combine(Global.Environment.GetTempCacheFolder(), "raw");
    }
}
