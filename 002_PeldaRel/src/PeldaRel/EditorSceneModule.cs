/*
 * Builds and owns the editor's scene: the constructor creates the node tree that every placed
 * object hangs from, sets up two global post-processing volumes and registers the asset loaders,
 * and Start and UpdateModule then drive the 2D root and the 3D sub-editor each frame. Objects
 * enter and leave through Add and Remove, which keep a guid-keyed hierarchy list in step;
 * ListHierarchy reads the merged view of plain objects, roles and canvas entries. Imports pick a
 * loader by "3dmodel_" plus the lower-cased extension, load asynchronously through coroutines and
 * then place, parent, record in history and select the result. Exports serialise the static scene
 * root to a temporary file, then either copy it out or zip it with its dependency files.
 */
using Ionic.Zip;
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Vision.MovieDirector;
using PeldaRel.AssetLoaders;
using PeldaRel.AssetLoaders.ex;
using PeldaRel.Common;
using PeldaRel.EditorScene;
using PeldaRel.FIleBrowser;
using PeldaRel.Module.Core;
using PeldaRel.ResourceLoader;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    /// <summary>
    /// 用于在编辑器对象管理的地方
    /// </summary>
    public class EditorSceneModule : EditorModule
    {
        /// <summary>
        /// Keyed by each loader's own type string as registered in Join; GetLoader and the import
        /// methods only reach entries whose key has the form "3dmodel_&lt;ext&gt;", while
        /// GetCustomLoader looks up the raw key.
        /// </summary>
        private Dictionary<string, IAssetLoader> assetLoaders;
        public const float MAX_HITTEST_DISTANCE_DEF = 10f;

        /// <summary>
        /// Returns the live managed list itself, so callers that change it bypass the hierarchy
        /// refresh done in Add and Remove.
        /// </summary>
        public List<SceneObjectMono> ExposedObjects { get { return objects; } }
        public Transform Stage { get; private set; }
        public Transform Root3D { get; private set; }
        public Transform Root2D { get; private set; }
        public Transform Audios { get; private set; }
        public Transform TTSAudios { get; private set; }
        public Transform Levelart { get; private set; }
        public Transform LightingRoot { get; private set; }
        public Transform Characters { get; private set; }
        public Transform FX { get; private set; }
        public Transform StaticRoot { get; private set; }
        public Transform DynamicRoot { get; private set; }
        /// <summary>
        /// 编辑器环境用的后处理效果
        /// </summary>
        public PostProcessVolume EditorOutlinePPV { get { return m_EditorOutlinePPV; } }
        /// <summary>
        /// 效果处理
        /// </summary>
        public PostProcessVolume VisualEffectPPV { get { return m_MainVisualPPV; } }
        public List<Transform> ExposedCameras { get { return cameraPoints; } }
        public List<Transform> ExposedLights { get { return lightPoints; } }
        public List<Transform> ExposedChairs { get { return chairPoints; } }
        public ThreeDEditor ThreeDEditor { get { return sub3DEditor; } }
        private am3dSceneloader exSceneLoader;
        private ModelDeployer modelDeployer;
        internal Root2DMain TwoD { get; private set; }
        private VisionStaticObject staticSceneRoot;
        private PostProcessVolume m_EditorOutlinePPV;
        private PostProcessVolume m_MainVisualPPV;
        private EditorUIEffectMonitor ppvMonitor;
        private ThreeDEditor sub3DEditor;

        /// <summary>
        /// Starts at -1.
        /// </summary>
        public int Cursor = -1;

        /// <summary>
        /// Models queued by MarkAsToLoad and held until BeinLoadMarkAsToLoadObjects hands them to
        /// the loader and clears the list; WaitObjectsLoadFinished polls its count.
        /// </summary>
        private List<ModelFile3DFBX> wantsToload = new List<ModelFile3DFBX>();
        private List<SceneObjectMono> objects = new List<SceneObjectMono>();

        /// <summary>
        /// The three Hierarchy lists hold one HierarchyData per object, matched by guid in collect;
        /// RenewItems concatenates them in this order into currentView.
        /// </summary>
        private List<HierarchyData> HierarchyNormalObjects = new List<HierarchyData>();
        private List<HierarchyData> HierarchyRoles = new List<HierarchyData>();
        private List<HierarchyData> HierarchyCanvas = new List<HierarchyData>();

        private List<HierarchyData> currentView = new List<HierarchyData>();

        private List<Transform> cameraPoints = new List<Transform>();
        private List<Transform> lightPoints = new List<Transform>();
        private List<Transform> chairPoints = new List<Transform>();

        /// <summary>
        /// Runs in an order the rest depends on: the loaders must exist before any import, and
        /// initSceneNodes builds Root3D before the volumes that parent to it, and builds TwoD
        /// before Start calls TwoD.Start.
        /// </summary>
        public EditorSceneModule() : base()
        {
            ModuleName = "实体场景模块";
            initAssetLoaders();
            exSceneLoader = new am3dSceneloader();
            modelDeployer = new ModelDeployer();
            initSceneNodes();
        }

        internal void Deploy(SceneConfiguration conf)
        {
            exSceneLoader.Deploy(conf);
        }

        public VisionFile GetConfigedSceneFile()
        {
            return exSceneLoader.Reference;
        }

        public VisionFile GetStaticSceneFile()
        {
            if (staticSceneRoot != null)
            {
                staticSceneRoot.OnSaveFlush();
                return staticSceneRoot.GetConfigFile();
            }
            return null;
          
        }

        public override void Start()
        {
            // The 3D sub-editor is only created here, so calls such as isDragMoveEditorWorking
            // made before Start would reach a null reference.
            sub3DEditor = new ThreeDEditor();
            TwoD.Start();
            sub3DEditor.Start();
        }

        public override void UpdateModule()
        {
            TwoD.UpdateModule();
            // The outline volume is switched on exactly when the editor camera's object is active
            // in the hierarchy; the comparison keeps the enabled flag from being written on frames
            // where nothing changed.
            var editorCam = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            if (editorCam != null && editorCam.gameObject.activeInHierarchy !=
                EditorOutlinePPV.enabled)
            {
                EditorOutlinePPV.enabled = editorCam.gameObject.activeInHierarchy;
            }
            if (sub3DEditor != null)
            {
                sub3DEditor.UpdateModule();
            }
            else
            {
                EvravelDebug.LogError("子模块不对, 无法正确运行");
            }
            // Hierarchy syncing runs through SafeRun with a message, so its exceptions are
            // reported rather than aborting the rest of the module update.
            Program.SafeRun(UpdateHierarchyView, "安全运行的时候发生了错误");
        }

        /// <summary>
        /// The Expose methods replace the whole list with the given points rather than appending,
        /// so passing an empty list clears them.
        /// </summary>
        public void ExposeCameras(List<Transform> targets)
        {
            ExposedCameras.Clear();
            ExposedCameras.AddRange(targets);
        }
        public void ExposeLights(List<Transform> targets)
        {
            ExposedLights.Clear();
            ExposedLights.AddRange(targets);
        }

        public void ExposeChairs(List<Transform> targets)
        {
            ExposedChairs.Clear();
            ExposedChairs.AddRange(targets);
        }

        internal void SetPointPreviewScrollView(bool isActive)
        {
            Dictionary<Transform, RenderTexture> dict = GetScenePointTextures();
            Editor.UI.SceneViewPanel.SetPointPreviewScrollView(isActive, dict);
        }

        internal void RefreshPointPreviewScrollView()
        {
            Dictionary<Transform, RenderTexture> dict = GetScenePointTextures();
            Editor.UI.SceneViewPanel.RefreshPointPreviewScrollView(dict);
        }

        /// <summary>
        /// Renders one 132x77 preview per exposed camera point into a temporary texture with a
        /// 32-bit depth buffer, keyed by that point's Transform; ExposedCameras must not hold the
        /// same Transform twice, since Dictionary.Add throws on a repeated key.
        /// </summary>
        internal Dictionary<Transform, RenderTexture> GetScenePointTextures()
        {
            Dictionary<Transform, RenderTexture> dict = new Dictionary<Transform, RenderTexture>();
            int count = ExposedCameras.Count;
            for (int i = 0; i < count; i++) {
                var potentialTexture = RenderTexture.GetTemporary(132, 77, 32);
                Editor.CameraModule.UpdateSpecifiedLocationTexture(potentialTexture, ExposedCameras[i]);
                dict.Add(ExposedCameras[i], potentialTexture);
            }
            return dict;
        }

        internal void MarkAsToLoad(ModelFile3DFBX file)
        {
            wantsToload.Add(file);
        }

        /// <summary>
        /// Progress is shared across the queue: each of N tasks owns a 1/N slice. With N = 4 and
        /// one task finished (current = 1), a task reporting p = 0.5 shows 0.25 + 0.5 × 0.25 =
        /// 0.375. The completion callback bumps current and clears the bar once current reaches N.
        /// </summary>
        internal void BeinLoadMarkAsToLoadObjects()
        {
            if (wantsToload.Count > 0)
            {
                EvravelDebug.Tips(string.Format("准备加载{0} ObjectInfo", wantsToload.Count));
            }
            else
            {
                return;
            }
            float total = wantsToload.Count;
            int current = 0;
            float singleStep = 1f / total;

            // Both lambdas capture the same current variable, so each task's progress reports read
            // the count left by earlier completions.
            Action<string, float> progress = (s, p) =>
            {
                float _v = (current / total);
                PeldaRelEditor.Editor.Utility.DisplayProgressBar("加载3D对象中", string.Format("请稍后 ... ({0} / {1})", current, total), _v + p * singleStep);
            };
            Action callback = () =>
            {
                current++;
                if (current == total)
                {
                    PeldaRelEditor.Editor.Utility.ClearProgressBar();
                }
            };

            var loader = PeldaRelEditor.Editor.GetTrilibloader();
            foreach (var w in wantsToload)
            {
                loader.Push(trilibLoadingTsk.Create(w, null, null, null, progress, callback));
            }
            // The queue is cleared as soon as the tasks are pushed, not when they finish, so a
            // later MarkAsToLoad starts a fresh batch.
            wantsToload.Clear();
        }

        /// <summary>
        /// Yields once per frame until the pending list is empty; as BeinLoadMarkAsToLoadObjects
        /// clears it synchronously, the wait ends as soon as that method has run, not when the
        /// pushed loads complete.
        /// </summary>
        public IEnumerator WaitObjectsLoadFinished()
        {
            if (wantsToload != null)
            {
                if (wantsToload.Count > 0)
                {
                    PeldaRelEditor.Editor.SaveAndLoad.IsLoaded = true;
                }
                while (wantsToload.Count > 0)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Null and already-present objects are ignored, so an object is listed at most once and a
        /// repeated Add does no hierarchy work.
        /// </summary>
        public void Add(SceneObjectMono obj)
        {
            if (obj != null && !objects.Contains(obj))
            {
                //这里修改为直接添加进场景管理队列, 从而不会产生额外的引用
                objects.Add(obj);
                UpdateNormalObjectHirrarchyView();
            }
        }

        /// <summary>
        /// Rebuilds only when the counts differ; a change that keeps the count equal is not caught
        /// here, which is why Add and Remove refresh the view themselves.
        /// </summary>
        private void UpdateHierarchyView()
        {
            if (objects.Count != HierarchyNormalObjects.Count)
            {
                UpdateNormalObjectHirrarchyView();
            }
        }

        private void UpdateRoleHierarchyView()
        {
            var roles = Editor.RoleCenter.Roles;
            collect(roles, HierarchyRoles);
            RenewItems();
        }

        private void UpdateNormalObjectHirrarchyView()
        {
            collect(objects, HierarchyNormalObjects);
            RenewItems();
        }

        /// <summary>
        /// Syncs a hierarchy list to the data by guid. Example: hierarchy {A, B}, data {B, C}: A is
        /// no longer in the data and is removed; the data ids minus the old hierarchy ids leave
        /// {C}, so one entry for C is created; the result is then ordered by each entry's oder
        /// value.
        /// </summary>
        private static void collect<T>(List<T> datas, List<HierarchyData> hierarchies) where T : SceneObjectMono
        {
            //使用hierarchiesId列表去排除已经添加了的对象
            List<String> hierarchiesId = hierarchies.ConvertAll(hie => hie.guid);
            // Both id lists are snapshots taken before any removal, so the difference below is
            // computed against the hierarchy as it was on entry.
            List<String> collectedIDs = datas.ConvertAll(obj => obj.guid);

            //移除已不在场景中的对象
            List<String> exids = hierarchiesId.Where(id => !collectedIDs.Contains(id)).ToList();
            hierarchies.RemoveAll(hie => exids.Contains(hie.guid));

            // 差集, 获取未添加的对象
            collectedIDs.RemoveAll(hierarchiesId.Contains);
            foreach (var obj in datas.Where(obj => collectedIDs.Contains(obj.guid)))
            {
                hierarchies.Add(HierarchyData.CreateFrom(obj));
            }

            //在某些时候的排序
            if (hierarchies.Count > 1) { hierarchies.Sort(sortItems); }
        }

        private static int sortItems(HierarchyData x, HierarchyData y)
        {
            return x.oder.CompareTo(y.oder);
        }

        /// <summary>
        /// Each entry's index is set to its position in the merged list. With two plain objects and
        /// one role, the role gets index 2, so indexes shift whenever an earlier group grows or
        /// shrinks.
        /// </summary>
        private void RenewItems()
        {
            if (currentView == null) { currentView = new List<HierarchyData>(); }
            currentView.Clear();

            currentView.AddRange(HierarchyNormalObjects);
            currentView.AddRange(HierarchyRoles);
            currentView.AddRange(HierarchyCanvas);
            for (int i = 0; i < currentView.Count; i++)
            {
                currentView[i].index = i;
            }
        }

        /// <summary>
        /// A view that is null or empty is rebuilt on demand; otherwise the same list instance is
        /// returned and changes with later refreshes.
        /// </summary>
        public List<HierarchyData> ListHierarchy()
        {
            if (currentView == null || currentView.Count == 0)
            {
                RenewItems();
            }
            return currentView;
        }

        /// <summary>
        /// The hierarchy is refreshed even when the object was not managed here, which also drops
        /// any entry whose guid no longer matches a managed object.
        /// </summary>
        public void Remove(SceneObjectMono obj)
        {
            if (obj != null && objects.Contains(obj))
            {
                objects.Remove(obj);
            }
            UpdateNormalObjectHirrarchyView();
        }

        /// <summary>
        /// Every object is flushed even if earlier ones throw; each failure adds the object's name
        /// and the exception message to one report, and a single error is logged at the end only
        /// when at least one failed.
        /// </summary>
        public override void Flush()
        {
            List<SceneObjectMono> objs = objects;
            int count = objs.Count;
            StringBuilder sb = new StringBuilder();
            int errors = 0;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    objs[i].OnSaveFlush();
                }
                catch (Exception ex)
                {
                    errors++;
                    sb.AppendLine("error flush " + objs[i]?.name);
                    sb.AppendLine(ex.Message);
                    sb.AppendLine();
                }
            }
            string logs = sb.ToString();
            if (!string.IsNullOrEmpty(logs))
            {
                EvravelDebug.LogError(string.Format("Has {0} errors while saving objects, \n{1}", errors, logs.Trim()));
            }
        }

        public void EnableReplace3DFunction(ITransformTarget target, Action callback = null)
        {
            EvravelDebug.LogError("暂未实现此功能");
        }

        /// <summary>
        /// Hands the object's transform to the 3D sub-editor's pointer placement, which calls
        /// callback when done; needs Start to have run.
        /// </summary>
        public void EnableReplace3DFunction(SceneObjectMono target, Action callback = null)
        {
            sub3DEditor.ActivePointerSelectLocation(target.transform, callback);
        }

        public bool isDragMoveEditorWorking()
        {
            return sub3DEditor.isDragMoveEditorWorking();
        }

        public bool isCanvasDeployerWorking()
        {
            return sub3DEditor.isCanvasDeployerWorking();
        }

        public IAssetLoader GetCustomLoader(string type)
        {
            if (assetLoaders.ContainsKey(type))
            {
                return assetLoaders[type];
            }
            return null;
        }

        /// <summary>
        /// Builds the stage tree: Stage holds Root3D, which holds the level art, characters,
        /// effects, audio, speech audio, static, dynamic, 2D and lighting nodes, plus both
        /// post-processing volumes.
        /// </summary>
        private void initSceneNodes()
        {
            Stage = new GameObject("[实体场景]").transform;
            Stage.transform.SetAsLastSibling();

            //3D 根节点
            Root3D = new GameObject("[3DRoot]").transform;
            Root3D.transform.SetParent(Stage);

            //场景
            Levelart = new GameObject("[场景]").transform;
            Levelart.transform.SetParent(Root3D);
            //角色挂载点
            Characters = new GameObject("[角色]").transform;
            Characters.transform.SetParent(Root3D);
            FX = new GameObject("[特效]").transform;
            FX.transform.SetParent(Root3D);

            Audios = new GameObject("[音频]").transform;
            Audios.transform.SetParent(Root3D);
            TTSAudios = new GameObject("[语音合成]").transform;
            TTSAudios.transform.SetParent(Root3D);

            //静态场景
            StaticRoot = new GameObject("[静态对象]").transform;
            StaticRoot.transform.SetParent(Root3D);
            DynamicRoot = new GameObject("[3D对象]").transform;
            DynamicRoot.transform.SetParent(Root3D);

            Root2D = new GameObject("[2D对象]").transform;
            Root2D.transform.SetParent(Root3D);
            // Root2D is reassigned to the canvas that Root2DMain provides, so after this line the
            // property points at that canvas rather than at the node created just above.
            TwoD = new Root2DMain(Root2D);
            Root2D = TwoD.Canvas.transform;

            LightingRoot = new GameObject("[光照]").transform;
            LightingRoot.transform.SetParent(Root3D);

            // The editor volume gets a profile loaded from resources and a monitor component that
            // is given both the volume and that profile.
            var edit3dppv = CreateProcessVolume("编辑器 视效");
            edit3dppv.profile = ResMgr.Load<PostProcessProfile>("Profile/PPV Profile");
            ppvMonitor = edit3dppv.gameObject.AddComponent<EditorUIEffectMonitor>();
            ppvMonitor.outlineProfile = edit3dppv.profile;
            ppvMonitor.ppv = edit3dppv;
            m_EditorOutlinePPV = edit3dppv;

            var mainppv = CreateProcessVolume("后期效果-PostProcessing");
            m_MainVisualPPV = mainppv;
            // The main visual volume is created inactive; enabling it is left to other code.
            mainppv.gameObject.SetActive(false);
        }

        /// <summary>
        /// Every volume is global with weight 1 and priority 1, parented under Root3D and put on
        /// layer 8, so Root3D must already exist when this runs.
        /// </summary>
        private PostProcessVolume CreateProcessVolume(string hostname)
        {
            GameObject editorPPV = new GameObject(hostname);
            editorPPV.transform.SetParent(Root3D);
            editorPPV.gameObject.layer = 8;
            PostProcessVolume result = editorPPV.AddComponent<PostProcessVolume>();
            result.weight = 1;
            result.isGlobal = true;
            result.priority = 1;
            return result;
        }

        /// <summary>
        /// The flag set here and cleared by ReceivedVMaploader is the only thing WaitSceneloaded
        /// polls.
        /// </summary>
        public void WaitVMaploader()
        {
            needsWaitVmapLoader = true;
        }

        private bool needsWaitVmapLoader;

        public void ReceivedVMaploader()
        {
            needsWaitVmapLoader = false;
        }

        /// <summary>
        /// Waits frame by frame until ReceivedVMaploader clears the flag, then waits one more
        /// end-of-frame before logging that loading is finished.
        /// </summary>
        internal IEnumerator WaitSceneloaded()
        {
            while (needsWaitVmapLoader)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            EvravelDebug.Tips("场景加载完成, 且VMAP没在忙碌中.");
        }

        /// <summary>
        /// Places the loaded object through the model deployer under the task's name and records
        /// the task's file and formats as its source.
        /// </summary>
        public void Deploy(GameObject target, trilibLoadingTsk task)
        {
            modelDeployer.Deploy(target, task.name).SetSourceInfo(task.file, task.formats);
        }

        /// <summary>
        /// 获取静态场景的Root节点
        /// </summary> 
        /// <returns></returns>
        internal VisionStaticObject GetSceneRootObject()
        {
            // Unity's boolean check treats a destroyed component as false, so the static root is
            // created again under the level art node if it was never made or has been destroyed.
            if (!staticSceneRoot) { InitEditorDetails(); }
            return staticSceneRoot;
        }

        private void InitEditorDetails()
        {
            var go = new GameObject("[Static Scene]");
            go.transform.SetParent(Levelart);
            staticSceneRoot = go.AddComponent<VisionStaticObject>();
            // CreateEntryStage runs right after the component is added, before anything else can
            // reach the new root.
            staticSceneRoot.CreateEntryStage();
        }

        public void DeploySceneObject(GameObject Scene, int hid)
        {
            exSceneLoader.Deploy(Scene, hid);
        }

        public void UpdateEnv(SceneConfig config)
        {
            exSceneLoader.UpdateEnv(config);
        }

        public void UpdateXmlFile(ResourceContentScene scene)
        {
            exSceneLoader.UpdateXmlFile(scene);
        }

        /// <summary>
        /// Reports the scene loader's CanUnloadScene answer, so it is true only when there is a
        /// scene that can be unloaded.
        /// </summary>
        public bool isLargeSceneLoaded()
        {
            return exSceneLoader.CanUnloadScene();
        }

        public void UnloadLargeScene()
        {
            exSceneLoader.UnloadScene();
        }

        /// <summary>
        /// Frames the loaded large scene: with no cameras the view focuses on its level art,
        /// otherwise the view controller is reassigned to the first camera in the list.
        /// </summary>
        public void OnLargeSceneLoaded()
        {
            if (exSceneLoader == null)
            {
                EvravelDebug.LogError("loader为空, 这是严重不争取的.");
                return;
            }
            var cams = exSceneLoader.Cameras;
            if (cams == null || cams.Count == 0)
            {
                ViewTool_UserKeys.SetFocusTarget(exSceneLoader.LevelArt.transform);
            }
            else
            {
                var first = cams[0];
                PeldaRelEditor.Editor.ViewController.ReAsignTo(first);
            }
        }

        /// <summary>
        /// Each Join creates one loader and files it under its own type; Dictionary.Add throws if
        /// two loaders report the same type.
        /// </summary>
        private void initAssetLoaders()
        {
            assetLoaders = new Dictionary<string, IAssetLoader>();
            this.Join<CharacterLoader>();
            this.Join<LargeSceneLoader>();
            this.Join<fbx3dmodelloader>();
            this.Join<zip3dmodelloader>();
        }

        /// <summary>
        /// Normalises the extension before lookup: ".FBX" has its dots trimmed to "FBX", is
        /// lower-cased to "fbx" and becomes the key "3dmodel_fbx". Trim removes dots at both ends,
        /// so "fbx." gives the same key. An unknown type returns null.
        /// </summary>
        public IAssetLoader GetLoader(string filetype)
        {
            if (filetype.StartsWith(".")) { filetype = filetype.Trim('.').Trim(); }
            filetype = filetype.ToLower();
            var key = "3dmodel_" + filetype;
            if (assetLoaders.ContainsKey(key))
            {
                return assetLoaders[key];
            }
            return null;
        }
        internal void ImportFile(string modelFile, Action callback, string filetype, string title, AnimizAssetInfo asset)
        {
            if (filetype.StartsWith(".")) { filetype = filetype.Trim('.').Trim(); }
            filetype = filetype.ToLower();
            var key = "3dmodel_" + filetype;
            if (assetLoaders.ContainsKey(key))
            {
                assetLoaders[key].load(asset, modelFile);
            }
            else
            {
                GlobalCanvas.MessageBox("无法加载文件", "无法加载类型为'" + filetype + "'的文件");
            }
        }

        /// <summary>
        /// Loads a second copy of an existing model from the file its stored MD5 name resolves to,
        /// names it with Rename, lets the user place it with the pointer, then parents it, records
        /// it as created in history and selects it.
        /// </summary>
        public void DupllicationFile(ModelFile3DFBX file, Transform parent)
        {
            if (file == null)
            {
                EvravelDebug.LogError("不能导入空白的对象, 这是错误的");
                return;
            }
            EvravelDebug.LogError("重新放置内容 ?");
            string ext = file.Source.Type;
            // Only one leading dot is cut here, unlike GetLoader which trims all leading and
            // trailing dots.
            if (ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }
            var extname = ext.ToLower();
            var key = "3dmodel_" + extname;

            string modelFile = AssetDatabase.CurrentScene.CheckFileNameForMd5(file.Source.md5Name);
            if (assetLoaders.ContainsKey(key))
            {
                IAssetLoader loader = assetLoaders[key];
                string objName = file.ObjectName;
                objName = Rename(objName);
                // The load runs as a coroutine; the failure branch only logs, so a failed copy
                // leaves nothing in the scene.
                CoroutineProcessor.Begin(loader.LoadAsync(modelFile, (bool su, NormalSceneObject3D com) =>
                {
                    if (!su || com == null)
                    {
                        EvravelDebug.LogError("复制模型加载失败: " + modelFile);
                        return;
                    }
                    com.SetSourceInfo(modelFile, ext);
                    EvravelDebug.Tips("内容加载完成, 准备重新放置位置");
                    // Parenting, history and selection wait until placement finishes, so the copy
                    // sits at its loaded position until the user picks a location.
                    ThreeDEditor.ActivePointerSelectLocation(com.transform, () =>
                    {
                        EvravelDebug.Tips("放置内容完成, 创建内容完成.");
                        com.transform.SetParent(parent);
                        PeldaRelEditor.Editor.History.RegisterCreatedObjects(new SceneObjectMono[] { com });
                        PeldaRelEditor.Editor.Select(com);
                    });
                }, objName, (s, f) =>
                {
                    EvravelDebug.Tips($"复制模型中..{s}, {f}");
                }), "");
            }
            else
            {
                GlobalCanvas.MessageBox("无法加载文件", "无法加载类型为'" + extname + "'的文件");
            }
        }

        /// <summary>
        /// Increments a numeric suffix when the name is exactly two parts split by an underscore:
        /// "Chair_2" becomes "Chair_3". Anything else gets "_1" appended: "Chair" gives "Chair_1",
        /// "Chair_x" gives "Chair_x_1", and "a_b_3" (three parts) gives "a_b_3_1".
        /// </summary>
        public static String Rename(String name)
        {
            if (name.Contains("_"))
            {
                string[] objNameSplits = name.Split('_');
                if (objNameSplits.Length == 2 && int.TryParse(objNameSplits[1], out int tail))
                {
                    return string.Format("{0}_{1}", objNameSplits[0], tail + 1);
                }
            }
            return name + "_1";
        }

        /// <summary>
        /// Resolves the model's stored MD5 name to a file path and hands it to the matching loader
        /// wrapped in a VisionStaticObjectInfo; an unknown extension shows a message box instead.
        /// </summary>
        internal void ImportFile(ModelFile3DFBX file)
        {
            if (file == null)
            {
                EvravelDebug.LogError("不能导入空白的对象, 这是错误的");
                return;
            }
            string ext = file.Source.Type;
            if (ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }
            var extname = ext.ToLower();
            var key = "3dmodel_" + extname;

            string modelFile = AssetDatabase.CurrentScene.CheckFileNameForMd5(file.Source.md5Name);
            if (assetLoaders.ContainsKey(key))
            {
                assetLoaders[key].load(new VisionStaticObjectInfo(file), modelFile);
            }
            else
            {
                GlobalCanvas.MessageBox("无法加载文件", "无法加载类型为'" + extname + "'的文件");
            }
        }

        internal bool TryCalculateSceneBounds(out Bounds bounds)
        {
            bounds = new Bounds(Vector3.zero, Vector3.one * MAX_HITTEST_DISTANCE_DEF);
            EvravelDebug.LogError("计算3D场景的边界");
            return true;
        }

        private void Join<T>() where T : IAssetLoader, new()
        {
            T o = new T();
            assetLoaders.Add(o.type, o);
        }

        /// <summary>
        /// 获取静态物体的可碰撞体
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<IVisionRaycastObject> GetStaticColliders()
        {
            EvravelDebug.LogError("计算静态的碰撞体");
            return new List<IVisionRaycastObject>();
        }

        /// <summary>
        /// Casts a ray straight along the editor camera's forward axis, not through the mouse
        /// position, and returns a physics hit only if it is closer than maxDistance.
        /// </summary>
        internal RaycastHit ComputeScreenDeploySceneLocation(float maxDistance = MAX_HITTEST_DISTANCE_DEF)
        {
            var cam = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            Ray ray = new Ray(cam.transform.position, cam.transform.forward);

            if (Physics.Raycast(ray, out RaycastHit info))
            {
                if (info.distance < maxDistance) { return info; }
            }
            //模拟平面
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            float distance = 5f;
            if (!plane.Raycast(ray, out distance)) { distance = 5f; }

            // The built hit carries only point, distance and an upward normal; it has no collider.
            return new RaycastHit() { point = ray.GetPoint(distance), distance = distance, normal = Vector3.up
            };
        }

        internal Vector3 ComputeDeployLocaltion(GameObject item)
        {
            EvravelDebug.LogWarning("计算一下对象的bounds,然后按照大小去放置对象");
            return ComputeScreenDeploySceneLocation(MAX_HITTEST_DISTANCE_DEF).point;
        }

        /// <summary>
        /// Joins the colliders computed from the static scene root with the physics objects of the
        /// loaded large scene, skipping whichever source does not exist.
        /// </summary>
        public IVisionRaycastObject[] GetPhysicPartOfScene()
        {
            List<IVisionRaycastObject> result = new List<IVisionRaycastObject>();
            if (staticSceneRoot != null)
            {
                result.AddRange(staticSceneRoot.ComputeColliders());
            }
            if (exSceneLoader != null)
            {
                result.AddRange(exSceneLoader.LoadedScenePhysic);
            }
            return result.ToArray();
        }

        public void ImportVMapFromFile()
        {
            FileBrowserUtil.OpenVMapFile((filePath) =>
            {
                CoroutineProcessor.Begin(loadVmapFromFileAsync(filePath), "");
            });
        }

        /// <summary>
        /// Waits one frame, then gets the static root through GetSceneRootObject, which creates it
        /// if needed, so the VMap is loaded additively into an existing root.
        /// </summary>
        IEnumerator loadVmapFromFileAsync(string file)
        {
            yield return null;
            var RootOfEnv = Editor.SceneRoot.GetSceneRootObject();
            var supply = SceneLoaderAttribute.GetLoader(SceneSourceType.VMap);
            yield return supply.loadAdditveStaticSceneAsync(file, RootOfEnv, "");
        }

        public void ImportSceneFromFile()
        {
            FileBrowserUtil.OpenVSceneFile((filePath) =>
            {
                var _nextName = "3dmap";
                // A "3dmap" loader from the stage editor is preferred; its PreservedFile is set
                // before LoadAsset so the load picks up the chosen path.
                if (PeldaRelEditor.Editor.StageEditor.TryGetLoader(_nextName, out baseResourcesLoader bloader))
                {
                    bloader.PreservedFile = filePath;
                    bloader.LoadAsset(null);
                }
                else
                {
                    var loader = assetLoaders[_nextName];
                    if (loader != null)
                    {
                        loader.load((AnimizAssetInfo)null, filePath);
                    }
                    else
                    {
                        GlobalCanvas.MessageBox("没有获取到地图素材的加载器, 无法加载地图");
                    }
                }
            });
        }

        /// <summary>
        /// The zip holds the serialised scene under the static-scene JSON entry name and each
        /// dependency once under "dependence/&lt;md5&gt;", so assets sharing a source MD5 are
        /// stored a single time.
        /// </summary>
        public void UserExport_StaticSceneVmap(VisionStaticObject root)
        {
            FileBrowserUtil.SaveNewStaticSceneVMap((savename) =>
            {
                if (string.IsNullOrEmpty(savename))
                {
                    MessageBox.Show("用户取消导出3D场景"); return;
                }
                try
                {
                    // Only active children are gathered, because GetComponentsInChildren is called
                    // with includeInactive false; each one's file goes through the scene's MD5
                    // check before the scene file is built.
                    var assets = root.transform.GetComponentsInChildren<ExposedTransform>(false);
                    foreach (var ass in assets)
                    {
                        AssetDatabase.CurrentScene.CheckMD5ForFile(ass.File);
                    }
                    VisionStaticObjectFile sceneFile = new VisionStaticObjectFile();
                    sceneFile.UpdateObjectsInfo(root);
                    // The serialised scene is written to a temporary path first so it can be added
                    // to the zip as a file entry.
                    string temp = Path.GetTempFileName() + "(AM3D)";
                    Debug.LogWarning(temp);
                    using (var stream = File.Open(temp, FileMode.OpenOrCreate))
                    {
                        sceneFile.CopyThisTo(stream);
                    }
                    ZipFile zipFile = new ZipFile();
                    zipFile.AddFile(temp).FileName = FileHandlerStaticSceneJson.STATIC_SCENE_JSON_FILENAME;
                    List<string> md5recorder = new List<string>();
                    for (int i = 0, count = assets.Length; i < count; i++)
                    {
                        var ass = assets[i];
                        var src = ass.File;
                        var md5 = ass.GetSourceMD5();
                        // A dependency whose source file no longer exists is logged and left out;
                        // the export still goes ahead without it.
                        if (File.Exists(src))
                        {
                            if (!md5recorder.Contains(md5))
                            {
                                md5recorder.Add(md5);
                                zipFile.AddFile(src).FileName = "dependence/" + md5;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            EvravelDebug.LogError("Missing Depencence:" + src);
                            continue;
                        }
                    }
                    zipFile.Save(savename);
                    MessageBox.Show("导出成功");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("导出失败,请联系技术:" + ex?.Message);
                    EvravelDebug.Exception(ex);
                }
            });
        }

        /// <summary>
        /// Same serialisation as the VMap export, but the temporary file is copied straight to the
        /// chosen path, overwriting it, with no dependency files.
        /// </summary>
        public void UserExport_StaticSceneJson(VisionStaticObject root)
        {
            FileBrowserUtil.SaveNewStaticSceneJson((savename) =>
            {
                if (string.IsNullOrEmpty(savename))
                {
                    MessageBox.Show("用户取消导出3D场景"); return;
                }
                try
                {
                    var assets = root.transform.GetComponentsInChildren<ExposedTransform>(false);
                    foreach (var ass in assets)
                    {
                        AssetDatabase.CurrentScene.CheckMD5ForFile(ass.File);
                    }
                    VisionStaticObjectFile sceneFile = new VisionStaticObjectFile();
                    sceneFile.UpdateObjectsInfo(root);
                    string temp = Path.GetTempFileName() + "(AM3D)";
                    Debug.LogWarning(temp);
                    using (var stream = File.Open(temp, FileMode.OpenOrCreate))
                    {
                        sceneFile.CopyThisTo(stream);
                    }
                    Storage.Copy(temp, savename,true);
                    MessageBox.Show("导出成功");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("导出失败,请联系技术:" + ex?.Message);
                    EvravelDebug.Exception(ex);
                }
            });
        }

        public void ImportFbxFromFile()
        {
            FileBrowserUtil.OpenFbxFile(ImportFBXFromFile);
        }

        private void ImportFBXFromFile(string file)
        {
            if (!string.IsNullOrWhiteSpace(file) && File.Exists(file))
            {
                UserImport_Fbx(file);
            }
            else
            {
                GlobalCanvas.Message("用户取消", MessageType.Log);
            }
        }

        /// <summary>
        /// Computes the placement point before loading starts, so moving the camera during the load
        /// does not change where the object lands; the loader is always looked up as "fbx",
        /// whatever the file's real extension.
        /// </summary>
        public void UserImport_Fbx(string file)
        {
            if (!string.IsNullOrWhiteSpace(file) && File.Exists(file))
            {
                if (string.IsNullOrEmpty(Path.GetExtension(file)))
                {
                    EvravelDebug.LogWarning("也许是不支持的文件类型");
                }
                EvravelDebug.Tips("loader已经加载完毕, 准备启动");
                string objName = Path.GetFileNameWithoutExtension(file);
                RaycastHit info = ComputeScreenDeploySceneLocation();
                ImportFileToCastLocation(file, "fbx", objName, info);
            }
            else
            {
                GlobalCanvas.Message("用户取消", MessageType.Log);
            }
        }

        /// <summary>
        /// On success the object is put under DynamicRoot at the hit point, tagged with its file
        /// and extension, recorded in history and selected; either way the progress bar is cleared
        /// first.
        /// </summary>
        private void ImportFileToCastLocation(string file, string extension, string assetName, RaycastHit info)
        {
            IEnumerator loadingSync = GetLoader(extension).LoadAsync<NormalSceneObject3D>
                (file, ((su, com) =>
                {
                    PeldaRelEditor.Editor.Utility.ClearProgressBar();
                    if (su)
                    {
                        com.transform.SetParent(PeldaRelEditor.Editor.SceneRoot.DynamicRoot);
                        com.transform.position = info.point;
                        com.SetSourceInfo(file, extension);
                        //记录到历史中
                        PeldaRelEditor.Editor.History.RegisterCreatedObjects(new[] { com });
                        PeldaRelEditor.Editor.Select(com);
                        EvravelDebug.Tips("3D对象加载完毕," + assetName);
                    }
                    else
                    {
                        GlobalCanvas.MessageBox("加载对象除了一点错误", "加载失败, 未知原因");
                    }
                }), assetName, ((log, progress) =>
                {
                    // The "0.## %" format multiplies by 100, so a progress of 0.5 shows as "50 %".
                    PeldaRelEditor.Editor.Utility.DisplayProgressBar("对象加载中, 请稍后", "加载 '" + assetName + "' 中," + progress.ToString("0.## %"), progress);
                    EvravelDebug.Tips($"load {assetName} {progress} , {log}");
                }));
            CoroutineProcessor.Begin(loadingSync, "");
        }

        /// <summary>
        /// The query is lazy: OnSaveFlush runs on each 3D object only when the result is
        /// enumerated, and again on every further enumeration.
        /// </summary>
        internal IEnumerable<VisionFile> Collect3DObjects()
        {
            return ExposedObjects.Where(eo => eo is NormalSceneObject3D).Select(a =>
            {
                a.OnSaveFlush();
                return a.GetConfigFile();
            });
        }
    }
}
