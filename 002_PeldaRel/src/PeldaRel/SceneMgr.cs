using PeldaRel.Decomposing;
using PeldaRel.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGUIFramework;

namespace PeldaRel
{
    /// <summary>
    /// The program's scenes: the home page, the project loading screen and the editor page. One
    /// is shown at a time; loading one removes the UI of the one shown before.
    /// </summary>
    public static class SceneMgr
    {
        public static bool SceneMgrReady { get; private set; }

        static ProjectExtra loadingScreen;

        /// <summary>
        /// Exposes the home page's project actions to the application.
        /// </summary>
        public static void Init()
        {
            var app = AM3D.program.App;
            app.ExposeEvent(NewBlankProject, "NewBlankProject");
            app.ExposeEvent(LoadEditorWithCache, "ContinueEditProject");
            app.ExposeEvent(BrowserAndOpenProject, "BrowserAndOpenProject");
            SceneMgrReady = true;
        }

        /// <summary>
        /// Opens the editor on an empty project: the work cache is cleared and the project has no
        /// file yet.
        /// </summary>
        static void NewBlankProject()
        {
            Storage.SafeClearFolder(Global.Environment.GetTempCacheFolder());
            SLModule.SetSaveFileName(string.Empty);
            LoadEditorWithCache();
        }

        static void BrowserAndOpenProject()
        {
            FileBrowserUtil.BrowserAndOpenProject(file => LoadProjectExtra(file, false));
        }

        public static void LoadHome()
        {
            LeaveCurrent();
            var home = new HomePageUI();
            UIMgr.Homepage = home;
            home.Init();
            home.BuildUI();
        }

        /// <summary>
        /// Shows the loading screen, which unpacks the project file into the work cache and then
        /// opens the editor. With clearOnNextLoad the file is not kept as the project's save file.
        /// </summary>
        public static void LoadProjectExtra(string path, bool clearOnNextLoad)
        {
            LeaveCurrent();
            ProjectExtra.markAsToLoad = path;
            ProjectExtra.ClearOnNextLoad = clearOnNextLoad;
            var prefab = ResMgr.Load<ProjectExtra>();
            loadingScreen = Object.Instantiate(prefab);
        }

        /// <summary>
        /// Opens the editor on the project in the work cache.
        /// </summary>
        public static void LoadEditorWithCache()
        {
            LeaveCurrent();
            var editor = new EditorPageUI();
            UIMgr.EditorPage = editor;
            editor.Init();
            editor.BuildUI();
        }

        static void LeaveCurrent()
        {
            if (loadingScreen != null)
            {
                Object.Destroy(loadingScreen.gameObject);
                loadingScreen = null;
            }
            if (UIMgr.Homepage != null)
            {
                Unload(UIMgr.Homepage);
                UIMgr.Homepage = null;
            }
            if (UIMgr.EditorPage != null)
            {
                if (PeldaRelEditor.isEditorReady) PeldaRelEditor.Editor.CloseEditor();
                Unload(UIMgr.EditorPage);
                UIMgr.EditorPage = null;
            }
            // as a Unity scene load: what is not kept with DontDestroyOnLoad goes with the page
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Object.Destroy(root);
        }

        static void Unload(UIPage page)
        {
            page.UnloadUI();
            foreach (var element in page.Elements)
            {
                if (element.Element != null) Object.Destroy(element.Element.gameObject);
            }
        }
    }
}
