/*
 * Opens file, save and folder dialogs for the rest of the program through static methods, and
 * hands the chosen path to a callback. FileBrowserUtil forwards each call to one IFileBrowser
 * instance, a FileBrowserUtility, created in its static constructor. BuildInFileBrowser is a
 * second IFileBrowser. It runs its dialogs through FileBrowserUtilPrivate, whose helpers open
 * StandaloneFileBrowser panels with fixed extension filters. They return the picked path, or an
 * empty string when the panel gives nothing back. BuildInFileBrowser calls the callback, through
 * Program.SafeRunOnFileBrowserConfirmFile, only when the returned path is not blank.
 */
using TriLibCore.SFB;
using UnityEngine;
using PeldaRel.FIleBrowser;

/// <summary>
/// 封装了具体的实现打开文件弹窗的代码
/// </summary>
public class FileBrowserUtil
{

    /// <summary>
    /// Every static method below goes through this one instance, so which dialog implementation the
    /// program uses is decided only by the assignment in the static constructor.
    /// </summary>
    static IFileBrowser fileBrowser;
    /// <summary>
    /// The runtime runs this before the first access to any static member, so fileBrowser is
    /// already set when the first dialog method is called.
    /// </summary>
    static FileBrowserUtil()
    {
        fileBrowser = new FileBrowserUtility();
    }



    public static void BrowserAndOpenProject(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.BrowserAndOpenProject(onConfirm);
    }

    /// <summary>
    /// Generic open dialog. If no filters are passed, params gives Select an empty array, not null.
    /// </summary>
    public static void Open(OnFileBrowserConfirmFile onConfirm,
        string description = "其它文件", 
        string title = "请选择文件",
        params ExtensionFilter[] typies)
    {
        fileBrowser.Select(onConfirm,description,title,typies);
    }

    public static void OpenImageFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.OpenImageFile(onConfirm);
    }

    public static void OpenMp3File(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.OpenMp3File(onConfirm);
    }

    public static void OpenFbxFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.OpenFbxFile(onConfirm);
    }

    public static void OpenRoleFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.OpenRoleFile(onConfirm);
    }

    public static void OpenVSceneFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.OpenVSceneFile(onConfirm);
    }

    public static void OpenVMapFile(OnFileBrowserConfirmFile onConfirm)
    {
        // Has no dedicated IFileBrowser method. It goes through Open and so through Select, using
        // the VMap filter taken from FileBrowserUtility.staticSceneVMapFormat.
        Open(onConfirm, "VMap文件", "请选择VMap文件", FileBrowserUtility.staticSceneVMapFormat);
    }

    internal static void OpenPPTFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.OpenPPTFile(onConfirm);
    }

    public static void SaveImageFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.SaveImageFile(onConfirm);
    }

    public static void SaveAudioFile(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.SaveAudioFile(onConfirm);
    }

    /// <summary>
    /// The type string is passed down as the extension for the save panel, for example "mp4", so
    /// the panel suggests files of that kind.
    /// </summary>
    public static void SelectOutputFile(OnFileBrowserConfirmFile onConfirm ,string type = "mp4")
    {
        fileBrowser.SelectOutputFile(onConfirm,type);
    }

    public static void SaveNewTemplate(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.SaveNewTemplate(onConfirm);
    }

    public static void SaveNewStaticSceneJson(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.SaveNewStaticScene(onConfirm);
    }

    public static void SaveNewStaticSceneVMap(OnFileBrowserConfirmFile onConfirm)
    {
        fileBrowser.SaveNewStaticSceneVMap(onConfirm);
    }

    /// <summary>
    /// customfolder is the folder the panel starts in. The empty default leaves the starting
    /// location to the panel.
    /// </summary>
    public static void SelectFolder(OnFileBrowserConfirmFile onConfirm,string title = "请选择文件夹" ,string customfolder="")
    {
        fileBrowser.SelectFolder(onConfirm, title, customfolder);
    }
}

/// <summary>
/// Every method here follows the same two steps: a blocking FileBrowserUtilPrivate call returns a
/// path string, and the callback runs only if that string is not null, empty or whitespace.
/// Cancelling a dialog therefore produces no callback at all, not a callback with an empty path.
/// </summary>
public class BuildInFileBrowser : IFileBrowser
{
    public void BrowserAndOpenProject(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.BrowserAndOpenProject();

        if(!string.IsNullOrWhiteSpace(selectFile) )
        {
            // Routed through Program.SafeRunOnFileBrowserConfirmFile rather than invoked directly,
            // so whatever handling that helper puts around the callback applies to every dialog
            // here.
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void OpenFbxFile(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.OpenFbxFile();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void OpenImageFile(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.OpenImageFile();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void OpenMp3File(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.OpenMp3File();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void OpenRoleFile(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.OpenRoleFile();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void OpenVSceneFile(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.OpenVSceneFile();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void OpenPPTFile(OnFileBrowserConfirmFile onConfirm)
    {
        EvravelDebug.NotImplementedException();
    }

    public void SaveAudioFile(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.SaveFile();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void SaveImageFile(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.SaveFile();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void SaveNewStaticScene(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.SaveNewStaticScene();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void SaveNewStaticSceneVMap(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.SaveNewStaticSceneVMap();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void SaveNewTemplate(OnFileBrowserConfirmFile onConfirm)
    {
        var selectFile = FileBrowserUtilPrivate.SaveNewTemplate();

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void SelectFolder(OnFileBrowserConfirmFile onConfirm, string title = "请选择文件夹", string customfolder = "")
    {
        var selectFile = FileBrowserUtilPrivate.SelectFolder(title, customfolder);

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    /// <summary>
    /// The description string goes to OpenFile, which uses it as the panel's title text. The typies
    /// filters are what limit the selectable files.
    /// </summary>
    public void Select(OnFileBrowserConfirmFile onConfirm, string description = "其它文件", string title = "请选择文件", params ExtensionFilter[] typies)
    {
        var selectFile = FileBrowserUtilPrivate.OpenFile(description, typies);

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }

    public void SelectOutputFile(OnFileBrowserConfirmFile onConfirm, string type = "mp4")
    {
        var selectFile = FileBrowserUtilPrivate.SelectOutputFile(type);

        if (!string.IsNullOrWhiteSpace(selectFile))
        {
            Program.SafeRunOnFileBrowserConfirmFile(onConfirm, selectFile);
        }
    }
}





/// <summary>
/// Static helpers that open the actual StandaloneFileBrowser panels and reduce the result to a
/// single path string. An empty string stands for "nothing chosen", and BuildInFileBrowser relies
/// on that.
/// </summary>
internal class FileBrowserUtilPrivate
{
    static ExtensionFilter[] supportFiles = initVMDProjFiles();
    static ExtensionFilter visionSceneFile = new ExtensionFilter("Vision 场景文件", "vscene");
    static ExtensionFilter fbxFile = new ExtensionFilter("fbx文件", "fbx");
    static ExtensionFilter mp3File = new ExtensionFilter("MP3音乐文件", "mp3");
    /// <summary>
    /// The "*" extension matches any file. It is appended after a specific filter in some dialogs
    /// so the user can still pick a file with another extension.
    /// </summary>
    static ExtensionFilter allFiles = new ExtensionFilter("所有文件","*");

    static ExtensionFilter visionProj = new ExtensionFilter("Vision Project", "vproj");
    static ExtensionFilter vSceneFile = new ExtensionFilter("VScene文件", "vsab");
    static ExtensionFilter vRoleFile = new ExtensionFilter("角色文件", "vcab");

    /// <summary>
    /// One entry per image format, followed by the all-files filter, so the user switches between
    /// formats in the panel's filter list.
    /// </summary>
    static ExtensionFilter[] imageFile = new ExtensionFilter[]
    {
        new ExtensionFilter("PNG文件", "png"),
        new ExtensionFilter("JPG文件", "jpg"),
        new ExtensionFilter("JPEG文件", "jpeg"),
        allFiles
    };


    /// <summary>
    /// A single filter listing three extensions, so PNG, JPG and JPEG files all show at once.
    /// OpenImageFile uses this one.
    /// </summary>
    static ExtensionFilter imageFiles = new ExtensionFilter("图像文件",  "png", "jpg", "jpeg");

    private static ExtensionFilter[] initVMDProjFiles()
    {
        return new ExtensionFilter[] {
            visionSceneFile
        };
    }

    internal static string BrowserAndOpenProject()
    {
        // Only the scene filter is given, with no all-files fallback, so the panel offers only
        // files with that extension.
        return OpenFile("打开{appName}项目", new ExtensionFilter[] { visionSceneFile });
    }

    internal static string OpenImageFile()
    {
        return OpenFile("修改封面", new ExtensionFilter[] { imageFiles });
    }

    internal static string OpenFbxFile()
    {
        // The fbx filter comes first, so it is the one shown initially, and the all-files filter
        // after it allows other extensions. OpenMp3File uses the same pattern.
        return OpenFile("导入fbx文件", new ExtensionFilter[] { fbxFile, allFiles });
    }


    internal static string OpenMp3File()
    {
        return OpenFile("导入mp3文件", new ExtensionFilter[] { mp3File, allFiles });
    }

    internal static string OpenVSceneFile()
    {
        return OpenFile("导入vscene文件", new ExtensionFilter[] { vSceneFile });
    }

    internal static string OpenRoleFile()
    {
        return OpenFile("导入角色文件", new ExtensionFilter[] { vRoleFile });
    }

    /// <summary>
    /// Opens a single-selection panel. defaultFolder is the starting directory, and the empty
    /// default leaves that choice to the panel.
    /// </summary>
    internal static string OpenFile(string desc, ExtensionFilter[] filters, string defaultFolder="")
    {
        var files = StandaloneFileBrowser.OpenFilePanel(desc, defaultFolder, filters,false);
        // A null result and an empty list both mean the user picked nothing, and both become
        // string.Empty.
        if(files == null || files.Count == 0)
        {
            return string.Empty;
        }
        // Multiselect is false, so only the first item matters. Its Name is returned as the
        // selected path.
        return files[0].Name;
    }

    /// <summary>
    /// 保存新的项目
    /// </summary>
    internal static string SaveNewTemplate()
    {
        // The suggested file name is built by putting the application name between two fixed
        // words. The same name also appears in the panel title.
        var appName = "万彩3D";
        var defaultName = "新建" + appName + "项目";
        // Like SelectOutputFile, an empty string is returned when the panel gives back null.
        var paths = StandaloneFileBrowser.SaveFilePanel("保存" + appName + "项目", "",defaultName, new ExtensionFilter[] { visionSceneFile });
        return paths?.Name ?? string.Empty;
    }

    public static string SaveNewStaticSceneVMap()
    {
        
        var appName = "万彩3D";
        var ext = appName + "场景";
        var defaultName = "新建" + appName + "场景";
        var title = "保存" + appName + "场景(VMAP)";
        // The filter's description is the application name plus a word, and its extension is
        // "vmap". That extension limits what the save panel offers.
        var filter = new ExtensionFilter(ext, "vmap");

        var paths = StandaloneFileBrowser.SaveFilePanel(title, "", defaultName, new ExtensionFilter[] { filter });
        return paths?.Name ?? string.Empty;
    }

    public static string SaveNewStaticScene()
    {

        var appName = "万彩3D";
        var defaultName = "新建" + appName + "场景";
        var title = "保存" + appName + "场景(JSON)";
        // Here the suggested file name also serves as the filter description. The extension is
        // "json".
        var filter = new ExtensionFilter(defaultName, "json");

        var paths = StandaloneFileBrowser.SaveFilePanel(title, "", defaultName, new ExtensionFilter[] { filter });
        return paths?.Name ?? string.Empty;
    }

    public static string SelectOutputFile(string type = "mp4")
    {
        // This overload takes a bare extension string instead of filter objects. The default
        // directory and suggested name are both empty.
        var item = StandaloneFileBrowser.SaveFilePanel("请选择保存文件", "", "", type);
        if (item != null)
        {
            return item.Name;
        }
        return string.Empty;
    }


    public static string SelectFolder(string title = "请选择文件夹", string customfolder = "")
    {
        // Single-selection folder panel. As with files, only the first returned item is used, and
        // a null or empty result becomes string.Empty.
        var items = StandaloneFileBrowser.OpenFolderPanel(title, customfolder, false);
        if (items != null && items.Count > 0)
        {
            return items[0].Name;
        }
        return string.Empty;
    }

    public static string SaveFile()
    {
        return "";
    }
}
