/*
 * Declares the callback that receives a chosen path and the set of open, save and folder dialogs
 * that use it; each dialog hands back its result by calling the delegate it was given, with the
 * path as a string.
 */
using TriLibCore.SFB;

public delegate void OnFileBrowserConfirmFile(string path);

/// <summary>
/// The dialogs FileBrowserUtil offers; each one calls onConfirm with the chosen path.
/// </summary>
public interface IFileBrowser
{
    void BrowserAndOpenProject(OnFileBrowserConfirmFile onConfirm);
    void OpenImageFile(OnFileBrowserConfirmFile onConfirm);
    void OpenMp3File(OnFileBrowserConfirmFile onConfirm);
    void OpenFbxFile(OnFileBrowserConfirmFile onConfirm);
    void OpenRoleFile(OnFileBrowserConfirmFile onConfirm);
    void OpenVSceneFile(OnFileBrowserConfirmFile onConfirm);
    void OpenPPTFile(OnFileBrowserConfirmFile onConfirm);
    void SaveImageFile(OnFileBrowserConfirmFile onConfirm);
    void SaveAudioFile(OnFileBrowserConfirmFile onConfirm);
    void SelectOutputFile(OnFileBrowserConfirmFile onConfirm, string type = "mp4");
    void SaveNewTemplate(OnFileBrowserConfirmFile onConfirm);
    void SaveNewStaticScene(OnFileBrowserConfirmFile onConfirm);
    void SaveNewStaticSceneVMap(OnFileBrowserConfirmFile onConfirm);
    void SelectFolder(OnFileBrowserConfirmFile onConfirm, string title = "请选择文件夹", string customfolder = "");
    /// <summary>
    /// Select is the general open dialog: any number of ExtensionFilter entries limit the file
    /// types, and description and title fall back to their defaults when omitted.
    /// </summary>
    void Select(OnFileBrowserConfirmFile onConfirm, string description = "其它文件", string title = "请选择文件", params ExtensionFilter[] typies);
}
