/*
 * Runs the editor core as one process-wide instance. CheckEditorInstance builds it behind a
 * loading canvas and adds a disabled MonoBehaviour host. OnEditorInitFinished then builds every
 * module, activates the first main editor, removes the canvas, enables the host and starts the
 * modules. While the host is enabled, each frame it brackets module updates with the timeline
 * system and then checks the Delete key. The public accessors expose the module fields, which stay
 * null until beforeEditorInitFinished assigns them. Leaving the editor hides the stage and UI,
 * clears both static references and returns to the home page through a progress-bar coroutine.
 */
using CalraRio.Unity;
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using PeldaRel;
using PeldaRel.AssetLoaders;
using PeldaRel.BuildBoard;
using PeldaRel.BuildBoard.SpecialUI;
using PeldaRel.Common;
using PeldaRel.EditorUI;
using PeldaRel.Module;
using PeldaRel.Module.Core;
using PeldaRel.Timelines;
using PeldaRel.UI;

/// <summary>
/// 编辑器的核心. <br />
/// </summary>
[HasColorProfile("编辑器配色", "编辑器界面的色彩配置", "编辑器初始化背景色")]
[PublicAPI(cn: "编辑器的核心. <br />", en: "Some Simple UI Component")]
class PeldaRelEditor
{
    internal Dictionary<string, GameObject> loadedPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Hidden host component created by CheckEditorInstance. It is null before that runs and again
    /// after CloseEditor, which is why isEditorReady and Flush depend on it.
    /// </summary>
    private static EditorComponent singleton;


    #region 加载器和一切资源

    /// <summary> 这是之前通过TriLibCore加载Obj/FBX等格式的加载器, 现在废弃了，因为TriLibCore在编辑器里面加载一次会有内存占用大幅上升，或者有内存泄漏现象. </summary>
    [Obsolete("这是之前的3D模型加载器，现在已经更新为全新的AssimpNetNative加载, 你应该使用新的加载器!")]
    VisionImportorTrilib privateTrilibImporter = new VisionImportorTrilib();


    [Obsolete("这是之前的3D模型加载器，现在已经更新为全新的AssimpNetNative加载, 你应该使用新的加载器!")]
    public IVisionImportor ImporterSilence {
        // Every read turns off the importer's dialog and logs an error, then returns the same
        // shared importer field.
        get {
            privateTrilibImporter.showDialog = false;
            EvravelDebug.LogError("获取旧版的加载器");
            return privateTrilibImporter;
        }
    }
    #endregion


    public Dictionary<string, object> EditorInstances = new Dictionary<string, object>();

    private PeldaRel.UI.EditorMenu menu;

    #region 编辑器公开的实例

    /// <summary> 编辑器的实例, 非编辑器状态下访问会报错 </summary>
    public static PeldaRelEditor Editor {
        get {
            // Only logs when the instance is missing and still returns null, so callers that can
            // run outside the editor should check isEditorReady first.
            if (editorInstance == null)
            {
                EvravelDebug.LogError("在非编辑器状态 [或者编辑器未实例化完毕] 访问编辑器核心, 这是不正确的.");
            }
            return editorInstance;
        }
    }

    /// <summary> 编辑器是否已经准备完毕 </summary>
    public static bool isEditorReady => editorInstance != null && singleton != null && singleton.gameObject.activeInHierarchy;

    /// <summary>
    /// Set by CheckEditorInstance. It is cleared by tryClearEditorInstance, either from CloseEditor
    /// or from the host's OnDestroy callback through releaseEditorInstance.
    /// </summary>
    private static PeldaRelEditor editorInstance { get; set; }

    /// <summary>
    /// Looked up again on every access through null-conditional calls, so it yields null whenever
    /// the program or its app is not set up.
    /// </summary>
    private QualaDex.Logger.ILoger Log {
        get {
            return PeldaRel.AM3D.program?.App?.Log;
        }
    }

    /// <summary> 场景编辑器 </summary>
    public StageEditor StageEditor => stageEditor;
    /// <summary> 创建动画 </summary>
    public SceneEditor SceneEditor => sceneEditor;
    /// <summary> 编辑画布 </summary>
    public CanvasEditor CanvasEditor => canvasEditor;

    /// <summary> 编辑舞台本身的东西 </summary>
    public EditorSceneModule SceneRoot => editorSceneRootModule;

    /// <summary> 舞台上 2D 内容的根节点 </summary>
    public Transform Root2D => SceneRoot.Root2D;

    /// <summary> 角色管理器 </summary>
    public CharacterManager RoleCenter => characterModule;
    /// <summary> 3DObj管理器 </summary>
    public Object3DManager Object3DModule => object3DModule;

    /// <summary> 编辑相机 </summary>
    public CameraEditor CameraEditor => cameraEditor;

    /// <summary> 字体管理器 </summary>
    public PeldaRel.Module.FontModuleCenter FontCenter => fontModule;

    /// <summary> 输出管理器 </summary>
    public ExportEditor ExportEditor => exportEditor;

    /// <summary> 主页界面主菜单 </summary>
    public PeldaRel.UI.EditorMenu Menu => menu;
    /// <summary> 主页界面右上角的几个按钮 </summary>
    public PeldaRel.UI.EditorUI.EditorTitlebarUI TitleUI { get; set; }
    /// <summary> 主页界面的导航条 </summary>
    public PeldaRel.UI.EditorUI.EditorNavigationBar NavigationBar { get; set; }

    /// <summary> 编辑器界面的主UI </summary>
    public PeldaRel.UI.EditorUI.MainEditorUI UI { get; internal set; }
    /// <summary>
    /// Created in the constructor and shared with Selection, which receives the same undo system.
    /// </summary>
    public CalraRio.Unity.UndoSystem History => m_History;
    /// <summary> 当前的选择 </summary>
    public PeldaRel.Selection Selection => m_Selection;
    /// <summary> 编辑器使用的相机 </summary>
    public Camera EditorCamera => cameraModule?.EditorCamera;
    /// <summary>下拉属性面板的每种属性控制面板的生成</summary>
    public PeldaRel.Properties.PropertiesDrawer PropertiesDrawer { get; set; }

    /// <summary> 全局与时间相关的系统 </summary>
    public PeldaRel.Timelines.TimelineSystem TimelineSystem { get; private set; }

    #endregion

    #region 公共模块
    /// <summary> 时间轴界面模型 </summary>
    internal PeldaRel.EditorUI.TimelineDividingRule TimelineRule { get; set; }
    /// <summary> 时间轴界面来辅助编辑编辑的主要界面 </summary>
    public PeldaRel.EditorUI.TimelineGUIManager TimelineGUI { get; internal set; }
    /// <summary> 时间轴编辑界面 </summary>
    public PeldaRel.EditorUI.TimelineEditorUI TimelineEditorUI { get; internal set; }

    /// <summary>预览界面的播放器，所有进度相关的信息都通过这个类库来同步</summary>
    public Player Player => player;
    /// <summary>编辑器相机</summary>
    public CameraModule CameraModule => cameraModule;
    /// <summary> 编辑器的网格, 最老的一个模块了 </summary>
    SceneGrid sceneViewGrid;

    public PeldaRel.EditorUI.TimelineCenter TimelineCenter { get; internal set; }
    /// <summary>
    /// Like the other module accessors here, this returns a field that stays null until
    /// beforeEditorInitFinished has run.
    /// </summary>
    public GlobalLighttingModule LightingModule => lightingModule;
    public AudioModule AudioModule => audioModule;
    public MediaCenter MediaCenter => m_MediaCenter;
    public FxModule FxModule => fxModule;
    /// <summary> 存储和加载 </summary>
    public SLModule SaveAndLoad => srlModule;
    /// <summary> 输出模块, 可以输出视视频. </summary>
    public VideoOutputModule Output => outputModule;
    public PlayableModule PlayableModule => playableModule;
    public SkyboxModule SkyboxModule => skyboxModule;
    public CanvasModule CanvasModule => canvasModule;
    public PeldaRel.PathEditor.GenericPathEditorModule RolePathModule => pathEditor;
    public PeldaRel.PathEditor.RotatePathEditor RoleRotateModule => pathEditorRotate;
    public TTSModule TTSModule => ttsModule;
    /// <summary>
    /// Thin wrapper that forwards progress calls to the global canvas's progress bar.
    /// </summary>
    public EditorUtility Utility { get; } = new EditorUtility();
    public mResource Resource { get; set; }
    public TimelineEditor TimelineEditor => timelineModule;
    /// <summary>
    /// Null until the first ActiveEditor call, which OnEditorInitFinished makes with index 0.
    /// </summary>
    public MovieDirectorEditorBase CurrentEditor => actived;
    public SceneInteractModule Interactable => interactableModule;
    public EditorSceneViewModule ViewController => sceneViewModule;

    /// <summary> 字幕模块 </summary>
    public SubtitlesModule Subtitles => subtitlesModule;

    /// <summary> 白板模块 </summary>
    public BuildBoardModule BuildBoard => m_BuildBoard;

    /// <summary> 白板编辑器 </summary>
    public BuildBoardEditor BuildBoardEditor => buildBoardEditor;
    #endregion


    #region 仅供内部管理的数据结构
    /// <summary> 内部管理的主编辑器列表 </summary>

    List<MovieDirectorEditorBase> editors = new List<MovieDirectorEditorBase>();
    /// <summary> 当前主编辑器的引用 （不要更新这个东西,这是内部维护的）</summary>
    MovieDirectorEditorBase actived;
    /// <summary>
    /// Reassigned on every ActiveEditor call by casting the new editor. It is null when that editor
    /// is not a ConstructionEditor, and Import then does nothing.
    /// </summary>
    ConstructionEditor currentConstructtionEditor;

    /// <summary>搭建场景的入口</summary>
    StageEditor stageEditor = new StageEditor() { PropertyPanelName = "搭建场景" };
    /// <summary>编辑动画界面的入口</summary>
    SceneEditor sceneEditor = new SceneEditor() { PropertyPanelName = "创建动画" };
    /// <summary>编辑摄像机的入口</summary>
    CameraEditor cameraEditor = new CameraEditor() { PropertyPanelName = "设置镜头" };
    /// <summary>输出视频的入口</summary>
    ExportEditor exportEditor = new ExportEditor() { PropertyPanelName = "输出视频" };
    /// <summary>编辑画布的入口</summary>
    CanvasEditor canvasEditor = new CanvasEditor() { PropertyPanelName = "画布编辑器" };
    /// <summary>编辑白板的入口</summary>
    BuildBoardEditor buildBoardEditor = new BuildBoardEditor() { PropertyPanelName = "白板编辑器" };
    #endregion

    #region 所有模块缓存的地方
    /// <summary> 相机模块,控制编辑器的相机, 编辑器不支持多相机控制. </summary>
    CameraModule cameraModule;
    /// <summary> 存储和加载模块 </summary>
    SLModule srlModule;
    /// <summary> 视频输出模块 </summary>
    VideoOutputModule outputModule;
    /// <summary> 舞台本身 </summary>
    EditorSceneModule editorSceneRootModule;
    /// <summary> 语音模块 </summary>
    TTSModule ttsModule;
    /// <summary> 字幕模块 </summary>
    SubtitlesModule subtitlesModule;
    /// <summary> 场景管理, 前身是 ViewPointController </summary>
    EditorSceneViewModule sceneViewModule;
    /// <summary> 场景里面的角色 </summary>
    CharacterManager characterModule;
    /// <summary> 场景里面的小物件 </summary>
    Object3DManager object3DModule;
    /// <summary> 全局灯光和阴影, 确定全局的明暗 </summary>
    GlobalLighttingModule lightingModule;
    /// <summary> 音频管理, 语音的调用会转接到这里 </summary>
    AudioModule audioModule;
    /// <summary> 粒子效果管理 </summary>
    FxModule fxModule;
    /// <summary> 天空盒模块 </summary>
    SkyboxModule skyboxModule;
    /// <summary> 画布模块, 用于管理全局界面 </summary>
    CanvasModule canvasModule;
    /// <summary> 路径编辑 </summary>
    PeldaRel.PathEditor.GenericPathEditorModule pathEditor;
    /// <summary> 路径编辑 </summary>
    PeldaRel.PathEditor.RotatePathEditor pathEditorRotate;
    /// <summary> 目前测试的，TimelinePlayable系统模块 </summary>
    PlayableModule playableModule;
    /// <summary> 质控中心的所有模块 </summary>
    PeldaRel.Module.Core.EditorModule[] modules, modules_AutoReg;
    /// <summary> 媒体中心 </summary>
    MediaCenter m_MediaCenter;
    /// <summary> 时间轴, 编辑时间线的主要模块. </summary>
    TimelineEditor timelineModule;
    /// <summary> 交互模块, 这个模块可以让用户可交互界面感受到不同的玩家. </summary>
    SceneInteractModule interactableModule;
    /// <summary> 白板模块 </summary>
    BuildBoardModule m_BuildBoard;
    /// <summary> 字体模块 </summary>
    PeldaRel.Module.FontModuleCenter fontModule;
    /// <summary> 只读的 </summary>
    PeldaRel.Selection m_Selection;
    void onSelectionChanged(List<ISelectableObject> objs)
    {
    }
    #endregion

    /// <summary> 编辑器编辑的缓存目录 </summary>
    public WorkCache cache { get; set; }

    /// <summary>播放器</summary>
    Player player;

    /// <summary>编辑器的吊销系统</summary>
    private CalraRio.Unity.UndoSystem m_History;

    #region 对 编辑器 及 系统 的一些设置口


    /// <summary>返回编辑器的格子是否显示</summary>
    public bool GetEditorGridState()
    {
        // Uses activeInHierarchy, so this is false whenever the grid or any parent is inactive.
        // The grid only exists after beforeEditorInitFinished.
        return sceneViewGrid.gameObject.activeInHierarchy;
    }
    /// <summary>设置编辑器的网格</summary>
    /// <param name="IsOn">是否显示编辑器的网格</param>
    /// <returns>是否设置成功</returns>
    public bool SetEditorGrid(bool isOn)
    {
        sceneViewGrid.gameObject.SetActive(isOn);
        // Echoes the requested value back; it is not read from the grid after the change.
        return isOn;
    }
    /// <summary>
    /// 设置预览播放区域的封闭滚动视图的状态, 如果设置的是 true, 会变为可以滚动的浏览界面, 你可以滚动改变视距.<br />
    /// 如果设置的是 fasle, 天空盒g会回到原始状态.
    /// </summary>
    /// <param name="isOn"></param>
    public void SetEditorScenePoint(bool isOn)
    {
        SceneRoot.SetPointPreviewScrollView(isOn);
    }

    public void SetEditor2DGizmosOff(string[] typies)
    {
        SetEditor2DGizmos(typies, false);
    }

    /// <summary>
    /// 设置编辑器的标记UI, 用于定位的时候看到的有颜色的UI标记
    /// </summary>
    /// <param name="states">为真则创建. 为假则销毁.</param>
    /// <param name="typies">和模型类示相关可以设置的东西都在这里,如图片,和模型,例: new string[]{ModelObjType.Image,ModelObjType.Text3D}</param>
    public void SetEditor2DGizmos(string[] typies, bool states = true)
    {
    }


    /// <summary> 这是创世模式用户自定义的配置 </summary>
    public EditorSetting Setting => PeldaRel.AM3D.program.Setting;


    /// <summary> 资源仓库 </summary>
    public AssetLibrary Libraries { get; }

    #endregion

    /// <summary> 加载编辑器内置的资源库 </summary>
    static AssetLibrary LoadBuiltInLibrary()
    {
        // Loads the asset named "buildinLibs" through ResMgr. The constructor stores it in
        // Libraries, which has no setter, so it stays fixed for the life of this editor instance.
        return ResMgr.Load<AssetLibrary>("buildinLibs");
    }

    /// <summary> 获取全局的模型加载器 </summary>
    public trilibloader GetTrilibloader()
    {
        return ModelLoaderBase.GetGlobalTrilibLoader();
    }

    /// <summary> 通过当前的搭建编辑器导入资源 </summary>
    internal void Import(AnimizAssetInfo asset, string preservefile = "", bool hittest = false)
    {
        // When the active main editor is not a construction editor, the asset is silently ignored.
        if (currentConstructtionEditor != null)
        {
            currentConstructtionEditor.ImportAsset(asset, preservefile, hittest);
        }
    }

    /// <summary> 开始拖放一个资源 </summary>
    internal void DragDropAsset(AnimizAssetInfo asset, string preservefile = "")
    {
        EvravelDebug.Tips("开始放置内容.");
        AssetDragDropManager.BeginDragDropTest(asset, preservefile);
    }

    public void OnRenderFinished()
    {
        EvravelDebug.LogError("刚刚结束了视频渲染");
    }

    /// <summary> 切换预览的渲染分辨率 </summary>
    public void AdjustRenderResolution(RenderResolutionConfig call)
    {
        EvravelDebug.Tips("切换显示分辨率");
        // Requires UI to be assigned, because the config is written straight onto the main view's
        // component.
        UI.MainView.Component.RenderSetting = call;
    }

    /// <summary>
    /// Private, so CheckEditorInstance is the only place an instance is made.
    /// </summary>
    private PeldaRelEditor()
    {
        this.Libraries = LoadBuiltInLibrary();

        #region 初始化各种编辑器
        // The order of this list defines the indexes used by ActiveEditor(int), and index 0, the
        // stage editor, is the one activated at startup. Only four editors are added, so
        // GetMainEditors leaves out the canvas and build-board editors, although
        // ActiveEditor(editor) still accepts them.
        editors.Add(stageEditor);
        editors.Add(sceneEditor);
        editors.Add(cameraEditor);
        editors.Add(exportEditor);
        #endregion

        AssetDatabase.Init();
        EvravelDebug.Tips("关闭编辑器的时候记得清理AssetDatabase");
        // The player and undo system are created here, before any module exists. Selection is
        // built from the same undo system.
        player = Player.Create();
        this.m_History = new CalraRio.Unity.UndoSystem();

        m_Selection = new PeldaRel.Selection(m_History);
        m_Selection.onSelectionChanged += this.onSelectionChanged;

        cache = WorkCache.Create(Global.Environment.GetTempCacheFolder(), false);
    }

    /// <summary>
    /// 返回可以显示在标题栏上的字符串标记, 示例为: - HELLO * .<br />
    /// 即 返回 "- " + 存档名字 + " *",  没有修改： "- " + 存档名字
    /// </summary>
    /// <returns></returns>
    public string GetEditorDesc()
    {
        var name = this.SaveAndLoad.GetSaveName();
        // With a save named "HELLO" and isNewToTheSaveFile returning true, this gives "- HELLO *";
        // when it returns false it gives "- HELLO".
        return this.SaveAndLoad.isNewToTheSaveFile() ? "- " + name + " *" : "- " + name;
    }

    /// <summary> 返回当前编辑器会注入哪些面板 </summary>
    public PeldaRel.Properties.Core.IProperty[] GetProperties()
    {
        // Panels are returned in a fixed order. An unload-scene button comes first, and only while
        // a large scene is loaded. Post-processing properties follow if that module exists, and
        // the lighting module's GI and AL panels come last.
        var list = new List<PeldaRel.Properties.Core.IProperty>();

        var env = LightingModule;



        // 增加一个 卸载场景的按钮
        if (SceneRoot.isLargeSceneLoaded())
        {
            list.Add(
            new PeldaRel.Properties.Property_Function(
                "卸载场景",
                SceneRoot.UnloadLargeScene
            )
            {
            }
            );
        }

        // Looks only in the fixed module list, where PostProcessingMgr is added during init.
        if (TryGetEditorModule(out PostProcessingMgr postModule))
        {
            list.AddRange(postModule.Properties);
        }


        list.Add(env.GI);

        list.Add(env.AL);

        return list.ToArray();
    }
    private void ActiveEditor(int index)
    {
        // Indexes the four-entry editors list directly, so an index outside 0 to 3 throws.
        ActiveEditor(editors[index]);
    }


    /// <summary> 激活一个编辑器 </summary>
    internal void ActiveEditor(MovieDirectorEditorBase editor)
    {
        // Assigned before the equality check, so re-activating the editor that is already active
        // still refreshes this reference.
        currentConstructtionEditor = editor as ConstructionEditor;

        // Activating the editor that is already active does nothing more than the assignment
        // above.
        if (actived != editor)
        {
            try
            {
                // A failure while deactivating the old editor is logged and the switch continues.
                actived?.OnDeactiveEditor();
            }
            catch (Exception ex)
            {
                this.Log.Error("结束编辑器失败:" + actived?.PropertyPanelName);
                this.Log.Exception(ex);
            }

            // The new editor is recorded before layout and activation. If OnActiveEditor throws,
            // it is still treated as the active editor.
            actived = editor;
            UI.SetLayoutArgs(editor.EditorLayout);

            try
            {
                actived.OnActiveEditor();
            }
            catch (Exception ex)
            {
                this.Log.Error("开启编辑器失败:" + actived?.PropertyPanelName);
                this.Log.Exception(ex);
            }

            // Points the properties drawer at the new editor when a drawer has been assigned.
            if (PropertiesDrawer != null) PropertiesDrawer.Provider = actived;

            void OnSwitchMainEditor()
            {
                Player.Stop();
                Selection.Select(null);
            }


            // After each real switch, playback stops and the selection is cleared. Both run inside
            // SafeRun so an error there cannot abort the switch.
            Program.SafeRun(OnSwitchMainEditor, "安全运行的时候发生了错误");
        }
    }

    internal MovieDirectorEditorBase[] GetMainEditors()
    {
        // Returns a copy, so callers cannot change the internal list.
        return editors.ToArray();
    }

    /// <summary>
    /// 遍历所有的编辑模块.
    /// </summary>
    internal void TravelModels(Action<PeldaRel.Module.Core.EditorModule> handler)
    {

        // Visits auto-registered plugins before the fixed modules, the opposite of the host's
        // enumerateModules order. Each call is wrapped in SafeRun so one failing module does not
        // stop the rest. Both arrays must already be filled by beforeEditorInitFinished.
        foreach (PeldaRel.Module.Core.EditorModule module in modules_AutoReg)
        {
            Program.SafeRun(handler, module, "安全运行的时候发生了错误");
        }

        foreach (PeldaRel.Module.Core.EditorModule module in modules)
        {
            Program.SafeRun(handler, module, "安全运行的时候发生了错误");
        }
    }

    /// <summary>
    /// 尝试获取一个编辑器模块
    /// </summary>
    internal bool TryGetEditorModule<T>(out T module) where T : PeldaRel.Module.Core.EditorModule
    {
        // Returns the first module in list order that is a T, subclasses included, and searches
        // only the fixed modules, not modules_AutoReg.
        PeldaRel.Module.Core.EditorModule mod = modules.Where(m => m is T).FirstOrDefault();
        module = mod as T;
        return module != null;
    }

    public void Touch()
    {
        // Seeks the player to its current time, which re-evaluates the scene at the same frame.
        // SetObjectActive and EnsureDelete call this after changing the scene.
        Program.SafeRun(Player.Seek, Player.Time.time, "安全运行的时候发生了错误");
    }
    public void TryGoHome()
    {
        // Handles the message-box answer. Yes saves and leaves only when saving calls back, No
        // leaves without saving, and Cancel or any other answer keeps the editor open.
        void thenLeave(MessageBoxButtons btn)
        {
            switch (btn)
            {
                case MessageBoxButtons.Yes:
                    this.SaveAndLoad.SaveThen(this.LeaveEditor);
                    break;
                case MessageBoxButtons.No:
                    LeaveEditor();
                    break;
                case MessageBoxButtons.Cancel:
                    break;
                default:
                    break;
            }
        }

        // Prompts when either the changed flag or the unsaved-content check is true; otherwise it
        // leaves immediately.
        if (this.SaveAndLoad.IsChanged || this.SaveAndLoad.NeedsToSaveContent())
        {
            GlobalCanvas.MessageBoxYesNoCancel("似乎还有内容没有保存，是否保存内容并返回主页?\n\n是: 保存内容并返回主页\n否: 不保存内容并返回主页\n取消: 取消返回主页", thenLeave, "返回主页");
            return;
        }
        else
        {
            LeaveEditor();
        }
    }

    public void ComfirmLeaveEditor(System.Action<bool> callback)
    {
        // With unsaved content, the caller's callback gets the yes/no answer and decides what to
        // do. With nothing unsaved, the program force-quits at once and the callback is never
        // invoked. The check goes through the static Editor, not this instance.
        if (Editor.SaveAndLoad.NeedsToSaveContent())
        {
            GlobalCanvas.MessageBoxYesNo("还有内容没有保存, 需要现在离开吗 ? 若确定则会丢弃未保存的内容", callback, "确认退出");
        }
        else
        {
            AM3D.program.ForceQuit(true);
        }
    }

    #region 生命周期


    /// <summary> 此方法约等于刷新全局各个模块 </summary>
    internal void Flush()
    {
        // Flushes every module through the host, so it is only valid while the editor is open and
        // singleton is set.
        singleton.Flush();
    }



    private void LeaveEditor()
    {
        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后, 准备退出中 ...", "请稍后", 0f);
        // Teardown happens synchronously here. The home page then loads from the coroutine once
        // the progress steps have finished.
        CloseEditor();
        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后", "请稍后,准备退出中 ...", 0f);
        CoroutineProcessor.Begin(loadHomePageAfterAWhile(), "返回主页");
    }

    /// <summary> Tears the open editor down as leaving it does; SceneMgr calls it when another project replaces it. </summary>
    internal void CloseEditor()
    {
        // Hides the stage and editor UI and clears the global editor UI.
        SceneRoot.Stage.gameObject.SetActive(false);
        UI.SetVisible(false);
        GlobalCanvas.Singleton.ClearEditorUI();

        // The host is deactivated, not destroyed, so its OnDestroy callback does not fire here.
        // Clearing singleton makes isEditorReady false.
        singleton.gameObject.SetActive(false);
        singleton = null;
        EvravelDebug.LogWarning("如果有必要请清理一下场景,即将返回主页");
        objPools.Clear();
        // After this, the static Editor accessor returns null and logs an error.
        tryClearEditorInstance();
    }
    private void tryClearEditorInstance()
    {
        editorInstance = null;
    }
    /// <summary>
    /// Runs as the host's OnDestroy callback and clears the instance if it is still set.
    /// </summary>
    private static void releaseEditorInstance()
    {

        if (editorInstance != null)
        {
            editorInstance.tryClearEditorInstance();
        }
        EvravelDebug.Log("卸载编辑器组件完成. 编辑器已经销毁了");
    }

    IEnumerator loadHomePageAfterAWhile()
    {
        // Steps the bar through 0.1, 0.45, 0.65, 0.85 and 1 with four 0.1-second waits and one
        // end-of-frame wait, about 0.4 seconds in total, and only then loads the home scene and
        // clears the bar.
        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后", "请稍后,准备退出中 ...", 0.1f);
        yield return new WaitForSeconds(0.1f);

        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后", "请稍后,准备退出中 ...", 0.45f);
        yield return new WaitForSeconds(0.1f);

        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后", "请稍后,准备退出中 ...", 0.65f);
        yield return new WaitForEndOfFrame();

        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后", "请稍后,准备退出中 ...", 0.85f);
        yield return new WaitForSeconds(0.1f);

        GlobalCanvas.Singleton.ProgressBar.UpdateDetails("请稍后", "已完成, 准备返回主页.", 1f);
        yield return new WaitForSeconds(0.1f);

        SceneMgr.LoadHome();
        GlobalCanvas.Singleton.ProgressBar.Clear();
    }


    /// <summary> 编辑器初始化完毕后干事情, 请在所有模块都新建完毕之后调用此方法. </summary>
    internal static IEnumerator CheckEditorInstance()
    {
        // Waits a frame so the modules created before this coroutine have finished being set up,
        // as the summary requires.
        yield return new WaitForEndOfFrame();
        // A new editor and host are made only when no host exists. The loading canvas below is
        // built in either case.
        if (singleton == null)
        {
            editorInstance = new PeldaRelEditor();
            editorInstance.menu = EditorMenu.Create();

            var go = new GameObject("Editor") { transform = { position = UnityEngine.Vector3.zero } };
            singleton = go.AddComponent<PeldaRelEditor.EditorComponent>();

            // Host destruction clears the static instance through releaseEditorInstance.
            singleton.onEditorBehaviourDestroyed = releaseEditorInstance;
            // Starts disabled so Update does not run modules that do not exist yet.
            // afterEditorInitFinished enables it.
            singleton.enabled = false;

            if (Program.IsDebug)
            {
                var go2 = new GameObject("FPS DEBUG");
                go2.AddComponent<FPSDebug>();
            }
        }

        yield return new WaitForEndOfFrame();
        // Loading screen made of a full background image and a centred label. It is stored on the
        // host as InitRoot so CloseInitCanvas can destroy it later.
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(99);
        UnityGUIFramework.Essential.Image bgi = new UnityGUIFramework.Essential.Image("", "Background", UnityGUIFramework.Core.UGUILayoutOptions.Padding(0));
        canvas.AddElements(bgi);
        var canvas_label = new UnityGUIFramework.Essential.Label(
        "编辑器加载中,请稍后哦~",
        13,
        FontStyle.Normal,
        1,
        false,
        TextAnchor.MiddleCenter,
        HorizontalWrapMode.Overflow,
        VerticalWrapMode.Truncate,
        null,
        false,
        true,
        UnityGUIFramework.Core.UGUILayoutOptions.Size(
            430,
            120,
            UnityGUIFramework.Core.UGUILayoutOption.Align.Center,
            0,
            0
            )
        );
        canvas.AddElements(canvas_label);
        singleton.InitRoot = canvas;

        yield return canvas.CheckUI();
        // The color key read here is the third name declared in this class's HasColorProfile
        // attribute.
        var c = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>();
        bgi.SetColor(c["编辑器初始化背景色"]);
    }

    /// <summary> 当一切初始化完毕后运行此方法 </summary>
    internal static IEnumerator OnEditorInitFinished()
    {
        // Order matters: modules are built, main editor 0 is activated, the loading canvas is
        // removed, and finally the host is enabled and every module's Start runs. The main editor
        // therefore activates before any module has started. CheckEditorInstance must have run
        // first, and UI must already be set.
        yield return editorInstance.beforeEditorInitFinished();

        yield return new WaitForEndOfFrame();
        editorInstance.ActiveEditor(0);

        yield return new WaitForEndOfFrame();
        singleton.CloseInitCanvas();

        yield return editorInstance.afterEditorInitFinished();


    }

    private IEnumerator afterEditorInitFinished()
    {
        yield return new WaitForEndOfFrame();
        // Enabling the host starts the per-frame Update loop.
        singleton.enabled = true;
        // Clears the provider that ActiveEditor assigned just before.
        if (PropertiesDrawer != null) PropertiesDrawer.Provider = null;
        // Calls Start on every module in enumerateModules order: fixed modules first, then
        // plugins.
        singleton.tellMoudelRunStart();
    }

    private IEnumerator beforeEditorInitFinished()
    {
        List<PeldaRel.Module.Core.EditorModule> editorModules = new List<PeldaRel.Module.Core.EditorModule>();
        // The timeline system is created before the first module, because the host's Update calls
        // it around every module update.
        TimelineSystem = new TimelineSystem();
        yield return new WaitForEndOfFrame();
        // Created before the grid, because sceneViewGrid.Init reads EditorCamera from this module.
        cameraModule = new CameraModule();
        var go = new GameObject("[ Scene View Grid ]");
        sceneViewGrid = go.AddComponent<SceneGrid>();
        // White grid lines at 15% opacity.
        sceneViewGrid.GridColor = new Color(1, 1, 1, 0.15f);
        sceneViewGrid.Init(EditorCamera);


        editorSceneRootModule = new EditorSceneModule();
        ttsModule = new TTSModule();
        subtitlesModule = new SubtitlesModule();
        sceneViewModule = new EditorSceneViewModule();
        characterModule = new CharacterManager();
        object3DModule = new Object3DManager();
        lightingModule = new GlobalLighttingModule();
        audioModule = new AudioModule();
        fxModule = new FxModule();
        skyboxModule = new SkyboxModule();
        canvasModule = new CanvasModule();
        // Starts inactive, so runModules skips its UpdateModule until something sets Actived.
        pathEditor = new PeldaRel.PathEditor.GenericPathEditorModule
        {
            Actived = false,
        };
        playableModule = new PlayableModule();
        srlModule = new SLModule();
        outputModule = new VideoOutputModule();
        timelineModule = new TimelineEditor();
        pathEditorRotate = new PeldaRel.PathEditor.RotatePathEditor();
        fontModule = new FontModuleCenter();

        // Added to the list before the AddRange below, which makes the interaction module the
        // first entry of modules. It is updated, flushed and started before InputModule.
        interactableModule = join<SceneInteractModule>(editorModules);
        m_BuildBoard = new BuildBoardModule();
        m_MediaCenter = new MediaCenter();

        // This list order is the order in which modules are updated each frame, flushed and
        // started.
        editorModules.AddRange(
        new PeldaRel.Module.Core.EditorModule[]
            {
                new InputModule(),
                cameraModule, // 摄像机
                editorSceneRootModule,// 编辑器舞台模块
                subtitlesModule, // 字幕模块
                ttsModule, // 语音模块
                sceneViewModule, // 视距捕获和转换
                characterModule, // 角色管理
                object3DModule,
                lightingModule, // 全局灯光
                fxModule, // 粒子特效
                canvasModule, // 画布管理
                skyboxModule, // 天空盒管理
                audioModule, // 音频及音乐管理
                playableModule,
                srlModule, // 存档读档功能管理
                pathEditor, // 路径编辑器
                pathEditorRotate, // 路径编辑器
                timelineModule, // 时间轴编辑相关(最后才渲染)
                outputModule, // 输出模块,输出为视频的环节
                fontModule,
                m_BuildBoard,
                new PostProcessingMgr(),
                m_MediaCenter
            }
        );

        modules = editorModules.ToArray();

        var subMType = typeof(PeldaRel.EditorModulePlugin);
        // Finds every concrete type in the plugin base's assembly that can be assigned to it, the
        // base included if it is concrete.
        var moduleTypes = subMType.Assembly.GetTypes().Where(t => subMType.IsAssignableFrom(t)).Where(t => !t.IsAbstract).ToArray();
        var modulesNew = new List<EditorModulePlugin>();
        foreach (var m in moduleTypes)
        {
            // Activator.CreateInstance needs a public parameterless constructor on each found
            // type.
            var o = System.Activator.CreateInstance(m) as PeldaRel.EditorModulePlugin;
            if (o != null)
            {
                modulesNew.Add(o);
            }
            else
            {
                EvravelDebug.LogError(m.Name + " not an 'EditorModulePlugin' , can not register to editor system.");
            }
        }
        modules_AutoReg = modulesNew.ToArray();

    }
    #endregion

    T join<T>(List<PeldaRel.Module.Core.EditorModule> modules) where T : PeldaRel.Module.Core.EditorModule, new()
    {
        // Creates the module, appends it to the given list and returns it, so the field and the
        // list hold the same object.
        T mod = new T();
        modules.Add(mod);
        return mod;
    }

    #region 对象池等特殊结构的抽象
    /// <summary>
    /// Pools are keyed by the component type's short Name, so types are told apart only by that
    /// name. CloseEditor clears the whole dictionary.
    /// </summary>
    Dictionary<string, ObjectPool> objPools = new Dictionary<string, ObjectPool>();

    internal ObjectPool<T> GetObjectPool<T>() where T : UnityEngine.Component, IObjectPoolObject
    {
        var name = typeof(T).Name;
        if (!objPools.ContainsKey(name))
        {
            // Returns null when no pool was initialised for the name, and the cast also yields
            // null if the stored pool is for a different type with the same name.
            return null;
        }
        return objPools[name] as ObjectPool<T>;
    }
    internal bool ObjectPool_Contains(Type type)
    {
        var name = type.Name;
        return objPools.ContainsKey(name);
    }
    internal bool ObjectPool_Contains<T>() where T : UnityEngine.Component, IObjectPoolObject
    {
        var type = typeof(T);
        return ObjectPool_Contains(type);
    }

    internal void ObjectPool_init<T>(T prefab) where T : UnityEngine.Component, IObjectPoolObject
    {
        var name = typeof(T).Name;
        if (!objPools.ContainsKey(name))
        {
            // The first prefab registered for a type wins; later calls with another prefab are
            // ignored.
            objPools.Add(name, ObjectPool<T>.Create(prefab));
        }
    }
    #endregion

    #region 非 UI 上可以调用的快捷键
    public void Select(ISelectableObject go)
    {
        Selection.Select(go);
    }


    public void SendDelete()
    {
        global::EvravelDebug.Tips("SendDelete", "#790");
        TryDeleteItem();
    }
    public void SendLocate()
    {
        global::EvravelDebug.Tips("SendLocate", "#790");
        ViewTool_UserKeys.SendFocus();
    }

    public void SendUndo()
    {
        global::EvravelDebug.Tips("SendUndo", "#790");
        History.Undo();
    }

    public void SendRedo()
    {
        global::EvravelDebug.Tips("SendRedo", "#790");
        History.Redo();
    }

    public void SendPaste()
    {
        // The clipboard acts as a stack. The top item is pasted only when it allows it, and it is
        // popped only once it reports isDone, so it can be pasted repeatedly until then.
        if (SoftwareModeMgr.Instance.clipboard != null)
        {
            if (SoftwareModeMgr.Instance.clipboard.Count > 0)
            {
                var obj = SoftwareModeMgr.Instance.clipboard.Peek();
                if (obj.CouldPaste)
                {
                    obj.Paste();
                    if (obj.isDone)
                    {
                        SoftwareModeMgr.Instance.clipboard.Pop();
                    }
                }
            }
        }
    }

    public void SendCopy()
    {
        // Only a selected CopyPasteable that allows copying is copied and pushed on top of the
        // clipboard. Anything else just shows a tip.
        if (Selection?.activeObject is CopyPasteable obj)
        {
            if (obj.CouldCopy)
            {
                obj.Copy();
                SoftwareModeMgr.Instance.clipboard.Push(obj);
            }
        }
        else
        {
            global::EvravelDebug.Tips("不是一个能复制的对象.");
        }
    }

    public bool HasSelectedSceneObject()
    {
        return Selection?.activeGameObject != null;
    }

    internal bool HasSelectedTimelineClip()
    {
        return Selection?.activeObject is TimelineClipUI;
    }

    /// <summary> 删除当前选中的对象 </summary>
    private void TryDeleteItem()
    {
        // Deletion is tried in priority order. In the canvas editor the canvas handles it.
        // Otherwise a selected scene object goes through the undoable Delete, then any other
        // selected object deletes itself. With nothing selected, an error is logged.
        if (Editor.actived == Editor.canvasEditor)
        {
            Editor.canvasEditor.TryDeleteCanvasItem(Selection.activeObject);
            return;
        }

        SceneObjectMono sceneObject = Selection.activeGameObject;
        if (sceneObject != null)
        {
            Delete(sceneObject);
            return;
        }

        ISelectableObject selected = Selection.activeObject;
        if (selected != null)
        {
            selected.DoDelete();
            return;
        }

        EvravelDebug.LogError("未找到要删除的对象，删除失败");
    }

    /// <summary> 删除场景里的对象, 这个操作可以撤销 </summary>
    public void Delete(SceneObjectMono target)
    {
        // Null and locked targets are rejected before any undo record is made.
        if (target == null)
        {
            EvravelDebug.TipsError("对象为空, 但是执行删除操作.这是不正确的.");
            return;
        }

        if (target.Locked)
        {
            GlobalCanvas.Message(target.name + " 已经锁定, 无法删除", MessageType.Log);
            return;
        }

        // The record stores aliveState (true) and deletedState (false). The first callback applies
        // rec.NewState, the second rec.OldState, and the third runs EnsureDelete. Redo is called
        // at once, so the deletion takes effect immediately and can be undone.
        bool aliveState = true;
        bool deletedState = false;
        Editor.History.CreateRecord(
            target,
            deletedState,
            aliveState,
            rec => SetObjectActive(rec, (bool)rec.NewState),
            rec => SetObjectActive(rec, (bool)rec.OldState),
            rec => EnsureDelete(rec),
            null
        ).Redo();
    }

    private bool SetObjectActive(CalraRio.Unity.Record rec, bool isalive)
    {
        // Deletion only hides the object and marks it, so undo can bring it back. Removing it from
        // the scene root and re-adding it keeps the stage's registry in step with its visibility.
        var target = rec.Target as SceneObjectMono;
        target.gameObject.SetActive(isalive);
        target.MarkAsDestroyed = !isalive;
        EvravelDebug.Tips(string.Format("{0} => {1}", target.name, isalive));

        if (isalive)
        {
            SceneRoot.Add(target);
        }
        else
        {
            SceneRoot.Remove(target);
        }

        try
        {
            // When hiding, the properties panel is refreshed for the target. A failure there is
            // logged and does not stop the rest of the update.
            if (!isalive)
            {
                PropertiesDrawer.QuickPanel(target);
            }
        }
        catch (Exception ex)
        {
            EvravelDebug.LogError(ex);
        }

        // Marks the timeline UI for redraw and re-seeks the player so the current frame reflects
        // the change.
        TimelineGUI.SetDirty();
        Touch();
        return true;
    }

    private void EnsureDelete(CalraRio.Unity.Record record)
    {
        if (record.Target is SceneObjectMono)
        {
            var target = record.Target as SceneObjectMono;
            // The GameObject is destroyed only if it is still marked as destroyed, meaning the
            // deletion was not undone. Either way, the timeline is refreshed.
            if (target.MarkAsDestroyed)
            {
                UnityEngine.Object.Destroy(target.gameObject);
            }
        }

        TimelineGUI.SetDirty();
        Touch();
    }
    #endregion

    /// <summary>
    /// True only while that main editor is the active one.
    /// </summary>
    public bool isRunningCameraEditor => cameraEditor != null && CurrentEditor == cameraEditor;
    public bool isRunningSceneEditor => SceneEditor != null && CurrentEditor == SceneEditor;
    public bool isRunningCanvasEditor => CanvasEditor != null && CurrentEditor == CanvasEditor;
    public bool isRunningBuildBoardEditor => BuildBoardEditor != null && CurrentEditor == BuildBoardEditor;


    /// <summary> 运行编辑器的游戏组件 </summary>
    private class EditorComponent : MonoBehaviour
    {

        /// <summary>
        /// Per-frame order: the early editor hook runs, then the timeline's before-update hook,
        /// then every active module, then the after-update hook, then the late hook that checks the
        /// Delete key. The two timeline hooks are not wrapped in SafeRun, unlike the other steps.
        /// </summary>
        private void Update()
        {
            Program.SafeRun(this.SafeRunEditor, "安全运行的时候发生了错误");
            Editor.TimelineSystem.BeforeUpdateModule();

            runModules();

            Editor.TimelineSystem.AfterUpdateModule();
            Program.SafeRun(this.SafeRunEditorLater, "安全运行的时候发生了错误");
        }

        internal UnityGUIFramework.Instance.UGUICanvas InitRoot;
        internal System.Action onEditorBehaviourDestroyed;

        private void OnDestroy()
        {
            Program.SafeRun(onEditorBehaviourDestroyed, "安全运行的时候发生了错误");
        }

        private void runModules()
        {
            enumerateModules(m =>
            {
                // Inactive modules are skipped, but they are still visited by Flush and Start.
                if (m.Actived)
                    m.UpdateModule();
            });
        }

        private void SafeRunEditor()
        {

        }
        private void SafeRunEditorLater()
        {
            // The Delete key is checked after all modules have updated for the frame.
            if (UserInputUtility.GetDown(KeyCode.Delete))
            {
                Program.SafeRun(Editor.TryDeleteItem, "trying delete item failure.");
            }
        }

        private void enumerateModules(Action<PeldaRel.Module.Core.EditorModule> callmodule)
        {
            // Fixed modules run before auto-registered plugins. Each call is wrapped separately,
            // and the error message names the failing module. A null module list, for example
            // before init, is skipped.
            var modules = Editor?.modules;
            if (modules != null)
                foreach (var m in modules)
                {
                    Program.SafeRun(callmodule, m, "运行模块'" + m?.ModuleName + "'失败");
                }
            var modules_AutoReg = Editor?.modules_AutoReg;
            if (modules_AutoReg != null)
                foreach (var m in modules_AutoReg)
                {
                    Program.SafeRun(callmodule, m, "使用子模块'" + m?.ModuleName + "'失败");
                }
        }
        internal void Flush()
        {
            enumerateModules(m => m.Flush());
        }
        internal void CloseInitCanvas()
        {
            // Destroys the loading canvas that CheckEditorInstance stored in InitRoot.
            UnityEngine.Object.Destroy(InitRoot.Element.gameObject);
        }

        internal void tellMoudelRunStart()
        {
            this.enumerateModules(
                m =>
                {
                    runstart(m);
                }
            );
        }
        /// <summary>
        /// Logs before and after Start. If Start throws, the enclosing SafeRun catches it and the
        /// completion log is skipped for that module.
        /// </summary>
        private void runstart(EditorModule m)
        {
            var txt = m.ModuleName + " (" + m.GetType().Name + ")";
            EvravelDebug.Tips("准备启动:" + txt);
            m.Start();
            EvravelDebug.Tips("模块启动完成:" + txt);
        }
    }

    // 很久之前的接口
    public class VisionProgressBar
    {
        public ProgressBarEvent onProgress;
        public CancelableProgressBarEvent onCancelableProgress;
        public ProgressBarClear onClear;
        /// <summary>
        /// Calls the delegate directly, so a subscriber must be assigned before any progress call.
        /// </summary>
        internal void UpdateDetails(string title, string msg, float progress)
        {
            onProgress(title, msg, progress);
        }

        internal void UpdateDetails(string title, string msg, float progress, bool v)
        {
            onCancelableProgress(title, msg, progress, v);
        }

        /// <summary>
        /// Static, so one cancel flag is shared by every progress bar. DisplayCancelableProgressBar
        /// returns its value.
        /// </summary>
        public static bool CancelClicked;

        internal void Clear()
        {
            onClear();
        }
    }

    public class mResource
    {
        /// <summary>
        /// Always reports that nothing is loaded and sets the bundle to null.
        /// </summary>
        public bool AlreadyLoad(string file, out AssetBundle bundle)
        {
            bundle = null;
            return false;
        }
    }

    public class EditorUtility
    {
        /// <summary>
        /// Resolved from the global canvas on every access, not cached.
        /// </summary>
        public VisionProgressBar progressBar => GlobalCanvas.Singleton.ProgressBar;

        public void DisplayProgressBar(string title, string msg, float progress)
        {
            progressBar.UpdateDetails(title, msg, progress);
        }
        public bool DisplayCancelableProgressBar(string title, string msg, float progress)
        {

            // Passes true for the cancelable flag and returns the shared CancelClicked value,
            // which this class only reads.
            progressBar.UpdateDetails(title, msg, progress, true);
            return VisionProgressBar.CancelClicked;
        }
        public void ClearProgressBar()
        {
            progressBar.Clear();
        }
    }

}
