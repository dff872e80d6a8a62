/*
 * Handles requests to load an asset. A request first finds a local file: either the given path, or
 * one found through the download cache's etag for the asset URL. That file then goes to a
 * subclass's loadFromFile, and overridable message-box hooks report the case where no file can be
 * found. LoadAsync is the coroutine path: it checks the file, lets the subclass build a GameObject
 * through loadAssetAsync, renames it, attaches a component of the requested type, runs
 * afterLoadAsset and reports through the callback. The TriLib-based model loaders all share one
 * trilibloader kept in the editor's instance table and feed it trilibLoadingTsk records.
 */
using UnityEngine;
using TriLibCore;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using System.Collections;
using System.IO;
using v3dCharacter;
using System.Linq;
using v3dCharacter.Character;
using Evravel.AnimizRest;
using PeldaRel.UI;
using System.Security.Policy;
using System.Collections.Concurrent;

namespace PeldaRel.AssetLoaders
{
    /// <summary>
    /// Subclasses supply the type key, the two loadFromFile overloads, the hit-test placement and
    /// the async object builder; the base owns file resolution and error reporting.
    /// </summary>
    public abstract class AssetLoaderGeneric : IAssetLoader
    {
        public abstract string type { get; }
        public abstract void loadWithHittest(AnimizAssetInfo asset, string preservefile);


        /// <summary>
        /// Resolution order: a non-blank preservefile that exists wins; otherwise the URL is looked
        /// up in DownloadMgr and its etag is mapped to a stored file. An empty etag ends the
        /// request in OnLoadEmptyEtagResolve with nothing loaded.
        /// </summary>
        public void load(AnimizAssetInfo asset, string preservefile)
        {

            if (string.IsNullOrWhiteSpace(preservefile) || !File.Exists(preservefile))
            {
                // Any return value is ignored; only the etag out value drives the next step.
                DownloadMgr.TryResolveLocalFile(asset.url, out var etag);
                if (string.IsNullOrEmpty(etag))
                {
                    OnLoadEmptyEtagResolve(asset);
                    return;
                }

                preservefile = DownloadMgr.etagToStoredFile(etag);
            }


            // Checked again because a path built from the etag can name a cache file that is not
            // on disk.
            if (File.Exists(preservefile))
            {
                loadFromFile(preservefile, asset);
            }
            else
            {
                localfileResolvedButNotExist(preservefile, asset);
            }
        }


        /// <summary>
        /// Unlike the AnimizAssetInfo overload, there is no etag fallback here: the given path must
        /// already exist.
        /// </summary>
        public void load(VisionStaticObjectInfo asset, string preservefile)
        {
            var localFile = preservefile;
            if (File.Exists(localFile))
            {
                loadFromFile(localFile, asset);
            }
            else
            {
                localfileResolvedButNotExist(localFile, asset);
            }
        }


        /// <summary>
        /// Coroutine, so it only runs when yielded or started by a caller. The callback gets
        /// (false, null) when the file is missing or the subclass produces no object, otherwise the
        /// new component; each exit reports progress 1 with a message naming the asset.
        /// </summary>
        public IEnumerator LoadAsync<T>(string file, Action<bool, T> callback, string name, Action<string, float> onprogress) where T : Component
        {
            if (!File.Exists(file))
            {
                OnNotFileCanBeLoadError();
                onprogress("没找到文件 (" + name + ")", 1);
                callback(false, null);
                yield break;
            }


            GameObject loaded = null;
            // loadAssetAsync hands its object back through this closure, so loaded holds the
            // result once the yield below returns.
            Action<GameObject> revGo = (GameObject go) =>
            {
                loaded = go;
            };

            {
                yield return loadAssetAsync(file, revGo, onprogress);
                // Null means the subclass failed or passed null; the loader's class name goes into
                // the message to show which format failed.
                if (loaded == null)
                {
                    var assetLoaderType = this.GetType().Name;
                    onprogress("无法加载 (" + name + ") , [" + assetLoaderType + "]", 1);
                    callback(false, null);
                    yield break;
                }
            }

            {
                EvravelDebug.Tips("内容加载完成, " + loaded.name);
                // The caller's name replaces whatever name the subclass gave the object.
                loaded.name = name;
                // The callback hands back this T component, not the GameObject.
                var com = loaded.AddComponent<T>();
                //初始化组件
                EvravelDebug.Tips("组件初始化完成:'" + com?.name + "'");

                //If you want do something after load, please override afterLoadAsset.
                yield return afterLoadAsset<T>(com);
                onprogress("后处理完成 , 完成加载" + name, 1);
                // loaded was already checked, so this passes true unless the object was destroyed
                // during afterLoadAsset, which Unity's overloaded null comparison reports as null.
                callback(loaded != null, com);
            }
        }

        /// <summary>
        /// Implementations pass the built object, or null on failure, to revGo; LoadAsync reads it
        /// only after this enumerator finishes.
        /// </summary>
        protected abstract IEnumerator loadAssetAsync(string file, Action<GameObject> revGo, Action<string, float> onprogress);
        protected abstract void loadFromFile(string localFile, AnimizAssetInfo asset);

        protected abstract void loadFromFile(string localFile, VisionStaticObjectInfo asset);

        /// <summary>
        /// The default only logs a warning that the new component got no setup; override it to
        /// initialize the component after it is attached.
        /// </summary>
        protected virtual IEnumerator afterLoadAsset<T>(T component) where T : Component
        {
            EvravelDebug.LogWarning("为一个对象注册了一个组件('" + component?.name + "'), 应该为其提供一下初始化服务");
            yield break;
        }

        /// <summary>
        /// Forwards with an empty AnimizAssetInfo, so by default both asset kinds show the same
        /// not-found message containing the path.
        /// </summary>
        protected virtual void localfileResolvedButNotExist(string localFile, VisionStaticObjectInfo asset)
        {
            this.localfileResolvedButNotExist(localFile, new AnimizAssetInfo());
        }

        protected virtual void localfileResolvedButNotExist(string localFile, AnimizAssetInfo asset)
        {
            GlobalCanvas.MessageBox("加载文件失败了", "似乎没有找到文件, 无法加载. 文件应该在 " + localFile + " , 如果需要请将此信息反馈给相关人员");
        }

        /// <summary>
        /// Called when the URL yields no etag; the default shows a message box.
        /// </summary>
        protected virtual void OnLoadEmptyEtagResolve(AnimizAssetInfo asset)
        {
            GlobalCanvas.MessageBox("加载文件失败了", "似乎没有找到文件, 无法加载. 素材没有找到唯一的识别标签 ");
        }

        /// <summary>
        /// Called by LoadAsync when its file path does not exist.
        /// </summary>
        protected virtual void OnNotFileCanBeLoadError()
        {
            GlobalCanvas.MessageBox("加载文件失败了 (文件不存在)", "似乎没有找到文件, 无法加载. 素材没有找到唯一的识别标签 ");
        }
    }

    /// <summary>
    /// Loads character raw files with ResourceContentCharacterRawFile and places them at the cursor
    /// hit or at the scene's screen deploy location.
    /// </summary>
    public class CharacterLoader : AssetLoaderGeneric
    {
        public override string type { get; } = "role";

        protected override void loadFromFile(string file, AnimizAssetInfo asset)
        {
            this.loadFromFile(file, asset.name);
        }

        protected override void loadFromFile(string file, VisionStaticObjectInfo asset)
        {
            this.loadFromFile(file, asset.Name);
        }

        private void loadFromFile(string file, string name)
        {
            // The target is computed before the async load starts, so the character lands where
            // the deploy point was at request time.
            var targetPoint = PeldaRelEditor.Editor.SceneRoot.ComputeScreenDeploySceneLocation();
            ResourceContentCharacterRawFile.AsyncLoadAndDeploy(file,
                 (source) =>
                 {
                     deployCharacterByItSource(source, targetPoint, name);
                 });
        }

        /// <summary>
        /// A cursor hit places the character at that point; without one it falls back to
        /// loadFromFile's deploy location. preservefile is used as given, with no etag resolution.
        /// </summary>
        public override void loadWithHittest(AnimizAssetInfo asset, string preservefile)
        {
            if (PeldaRelEditor.Editor.CameraModule.RunHitTestByCursor(out RaycastHit hint))
            {
                ResourceContentCharacterRawFile.AsyncLoadAndDeploy(preservefile,
                    (source) =>
                    {
                        deployCharacterByItSource(source, hint, asset.name);
                    }
                    );
            }
            else
            {
                this.loadFromFile(preservefile, asset.name);
            }
        }

        /// <summary>
        /// Takes the first character selection (FirstOrDefault, so the default value when there is
        /// none) for both option setup and creation. The character goes to the hit point with no
        /// rotation and is renamed to roleName before completion is signalled.
        /// </summary>
        static void deployCharacterByItSource(ResourceContentCharacter source, RaycastHit info, string roleName)
        {
            var selection = source.Character.m_data_obj.CharacterSelections.FirstOrDefault();


            var position = info.point;
            var rotation = Quaternion.identity;

            CharacterDataObject data = source.Character.m_data_obj;

            GameObject root = source.Character.Character;


            CharacterObjectHelper.UpdateOptions(source.Character, selection);


            var cbeh = AssetDeployer.CreateCharacter(source, selection, position, rotation, data, root);
            cbeh.name = roleName;

            AssetDeployer.OnCharacterCreateFinished(cbeh);
        }

        protected override IEnumerator loadAssetAsync(string fileName, Action<GameObject> revGo, Action<string, float> onprogress)
        {
            yield return ResourceContentCharacterRawFile.LoadAssetAsync(fileName, revGo, onprogress);
        }
    }

    /// <summary>
    /// Loads scene bundle files. Drag placement is not done: loadWithHittest logs an error and
    /// deploys through the same path as loadFromFile.
    /// </summary>
    public class LargeSceneLoader : AssetLoaderGeneric
    {
        public override string type { get; } = "3dmap";

        protected override IEnumerator loadAssetAsync(string file, Action<GameObject> revGo, Action<string, float> onprogress)
        {

            var x = ResourceContentSceneLocalPureAB.CreateFromFile(file);
            yield return x.LoadAsync();
            yield break;
        }

        protected override void loadFromFile(string localFile, AnimizAssetInfo asset)
        {
            // asset may be null; a null name becomes the default map name below.
            loadFromFile(localFile, asset?.name);
        }

        protected override void loadFromFile(string localFile, VisionStaticObjectInfo asset)
        {
            loadFromFile(localFile, asset?.Name);
        }

        public override void loadWithHittest(AnimizAssetInfo asset, string preservefile)
        {
            EvravelDebug.LogError("大场景暂时不做拖拽放置功能,后续优化");
            loadFromFile(preservefile, asset?.name);
        }

        private void loadFromFile(string localFile, string name)
        {
            // Null or blank names fall back to a fixed default label.
            if (string.IsNullOrWhiteSpace(name))
            {
                name = "地图模型";
            }

            // The path is made absolute first; SceneName is assigned only after DeployScene
            // returns.
            var resourceSceneContent = ResourceContentSceneLocalPureAB.CreateFromFile((new FileInfo(localFile)).FullName);
            resourceSceneContent.DeployScene();
            resourceSceneContent.SceneName = name;
        }
    }

    /// <summary>
    /// Base for TriLib model loaders: a subclass supplies only Formats, which forms the type key
    /// and is passed to TriLib as the format, e.g. "zip" gives type "3dmodel_zip".
    /// </summary>
    public abstract class ModelLoaderBase : AssetLoaderGeneric
    {
        protected abstract string Formats { get; }

        public override string type
        {
            get
            {
                return "3dmodel_" + Formats;
            }
        }

        /// <summary>
        /// Handed to the shared loader with Push; if no loader can be obtained, a message box names
        /// the format.
        /// </summary>
        protected override void loadFromFile(string localFile, AnimizAssetInfo asset)
        {
            var trilibLoader = testTrilibLoader();
            if (trilibLoader != null)
            {
                trilibLoader.Push(localFile, Formats, asset);
            }
            else
            {
                GlobalCanvas.MessageBox("加载模型出错啦", "发生了一些错误, 无法正常的加载" + Formats + "文件 (Trilib)");
            }
        }

        /// <summary>
        /// Placement raycasts from the scene viewport against physics colliders and falls back to
        /// the screen deploy location on a miss. The model gets zero rotation and unit scale at
        /// that point.
        /// </summary>
        public override void loadWithHittest(AnimizAssetInfo asset, string preservefile)
        {

            var cameraRay = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
            var found = Physics.Raycast(cameraRay, out RaycastHit rayhit);
            if (!found)
            {
                // ComputeScreenDeploySceneLocation returns a RaycastHit, and only its point is
                // used below.
                rayhit = PeldaRelEditor.Editor.SceneRoot.ComputeScreenDeploySceneLocation();
            }

            var trilibLoader = testTrilibLoader();
            var location = new TransformData()
            {
                Position = rayhit.point,
                EulerAngles = Vector3.zero,
                Scale = Vector3.one,
            };

            if (trilibLoader != null)
            {
                trilibLoader.Push(preservefile, Formats, asset, location);
            }
            else
            {
                GlobalCanvas.MessageBox("加载模型出错啦", "发生了一些错误, 无法正常的加载" + Formats + "文件 (Trilib)");
            }


        }

        protected override void loadFromFile(string localFile, VisionStaticObjectInfo asset)
        {
            var trilibLoader = testTrilibLoader();
            if (trilibLoader != null)
            {
                trilibLoader.Push(localFile, Formats, asset);
            }
            else
            {
                GlobalCanvas.MessageBox("加载模型出错啦", "发生了一些错误, 无法正常的加载" + Formats + "文件 (Trilib)");
            }
        }

        /// <summary>
        /// Bridges TriLib's callback to the coroutine: onFinished sets isDone and stores the
        /// object, and the loop below polls until then.
        /// </summary>
        protected override IEnumerator loadAssetAsync(string file, Action<GameObject> revGo, Action<string, float> onprogress)
        {
            var loader = testTrilibLoader();
            var isDone = false;
            GameObject loaded = null;
            if (loader != null)
            {
                loader.Push(
                  new trilibLoadingTsk()
                  {
                      file = file,
                      formats = Formats,
                      name = Formats + "模型",
                      onFinished = (_loadedObject) =>
                      {
                          isDone = true;
                          loaded = _loadedObject;
                      },
                      onProgressed = onprogress,
                      progress = 0f
                  }
                );
            }

            while (!isDone)
            {
                // Polls once per frame; revGo runs only after onFinished has fired, and possibly
                // gets null.
                yield return new WaitForEndOfFrame();
            }

            revGo(loaded);
        }


        public static trilibloader GetGlobalTrilibLoader()
        {
            return testTrilibLoader();
        }

        /// <summary>
        /// Lazily creates one trilibloader and stores it in the editor's instance dictionary under
        /// the type name. Every model loader and GetGlobalTrilibLoader then share that instance.
        /// The as cast yields null if the key holds another type, which callers report as a TriLib
        /// error.
        /// </summary>
        private static trilibloader testTrilibLoader()
        {
            var editorInstance = PeldaRelEditor.Editor.EditorInstances;
            var KEY = nameof(trilibloader);
            if (!editorInstance.ContainsKey(KEY))
            {
                editorInstance.Add(KEY, new trilibloader());
            }
            return editorInstance[KEY] as trilibloader;
        }
    }

    public class zip3dmodelloader : ModelLoaderBase
    {
        protected override string Formats => "zip";
    }


    public class fbx3dmodelloader : ModelLoaderBase
    {
        protected override string Formats => "fbx";
    }

    /// <summary>
    /// Carries the originating AnimizAssetInfo alongside the generic task fields.
    /// </summary>
    public class trilibLoadingTskAnimizAssetInfo : trilibLoadingTsk
    {
        public AnimizAssetInfo source;
    }

    /// <summary>
    /// Carries the originating VisionStaticObjectInfo alongside the generic task fields.
    /// </summary>
    public class trilibLoadingTskVisionStaticObjectInfo : trilibLoadingTsk
    {
        public VisionStaticObjectInfo source;
    }


    /// <summary>
    /// One TriLib import request: file, format, display name, progress and callbacks. The
    /// constructor installs default handlers, so a task built with an object initializer still
    /// reports exceptions, errors and completion unless those fields are overwritten.
    /// </summary>
    public class trilibLoadingTsk
    {
        public string file;
        public string formats;
        public string name;
        public float progress = 0;

        public System.Action<GameObject> onFinished;
        public Action<Exception> onException;
        public System.Action<string> onError;
        public System.Action<string, float> onProgressed;
        public AssetLoaderContext assetLoaderContext = null;
        public Action Complete;
        public trilibLoadingTsk()
        {
            onException = onExceptionRev;
            onError = msg => EvravelDebug.LogError(msg);
            Complete = onComplete;
        }

        void onComplete()
        {
            EvravelDebug.Log(name + " 完成");
        }


        /// <summary>
        /// Passes the exception to the program-wide handler, then shows its message; a null e gives
        /// a box with a null message.
        /// </summary>
        void onExceptionRev(Exception e)
        {
            Program.HandleException(e);
            GlobalCanvas.MessageBox("模型导入出错", e?.Message);
        }

        /// <summary>
        /// Builds a task for a saved model: the file comes from the scene database by md5 name, the
        /// name from ObjectName or else the source nickname. Null callbacks become no-ops, except
        /// exceptions, which go to Program.HandleException, and onFinished. The default onFinished
        /// parents the object under the dynamic root, names it, writes the saved transform and
        /// binds the source file to it.
        /// </summary>
        public static trilibLoadingTsk Create(ModelFile3DFBX objinf, Action<GameObject> onFinished = null, Action<string> onerror = null, Action<Exception> onexcept = null, Action<string, float> onProgress = null, Action onComplete = null)
        {
            var source = objinf.Source;
            var file = PeldaRel.Common.AssetDatabase.CurrentScene.CheckFileNameForMd5(source.md5Name);
            var ext = source.Type;
            var prefferName = objinf.ObjectName;

            if (String.IsNullOrEmpty(prefferName))
                prefferName = source.NickName;

            // ext must be non-null, since StartsWith throws on null; a leading dot is removed, so
            // ".fbx" becomes "fbx".
            if (ext.StartsWith("."))
            {
                ext = ext.Substring(1);
            }

            onerror = onerror ?? ((msg) => { });
            onComplete = onComplete ?? (() => { });
            onexcept = onexcept ?? Program.HandleException;
            onProgress = onProgress ?? ((log, progress) => { });
            onFinished = onFinished ?? delegate (GameObject go)
            {
                EvravelDebug.Tips("从Trilib加载了一个3D对象");
                go.transform.SetParent(PeldaRelEditor.Editor.SceneRoot.DynamicRoot);
                go.name = prefferName;
                objinf.transform.WriteToTransform(go.transform);
                //绑定该文件到该物体
                go.RawComponent<NormalSceneObject3D>().SetSourceInfo(file, ext);
            };

            // progress and assetLoaderContext keep their field defaults.
            return new trilibLoadingTsk()
            {
                Complete = onComplete,
                file = file,
                formats = ext,
                name = prefferName,
                onError = onerror,
                onException = onexcept,
                onFinished = onFinished,
                onProgressed = onProgress
            };
        }

    }

}
