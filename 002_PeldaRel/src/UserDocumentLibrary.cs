/// <summary>
/// 使用用户文档本地时的依赖
/// </summary>
public class UserDocumentLibrary : CustomFolderLibrary
{

    /// <summary>
    /// Uses Storage.Download as the folder, where UserCacheRawLibrary uses the temp cache.
    /// </summary>
    protected override string GetCustomFolder()
    {
        return Storage.Download;
    }
}
