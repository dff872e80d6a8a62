/*
 * Instantiates a scene prefab under the editor's level-art root and prepares it for editing. First
 * it collects marker transforms from named child nodes and hands a directional light named "sun"
 * to the lighting module. One frame later it gathers or builds colliders, wraps them as physics
 * parts and notifies listeners. Deploy unloads any current scene first. Unloading destroys the
 * instance and resets the collected lists and collider data. It also removes the reference
 * configuration from the editor cache and deletes its file. After each change the marker lists are
 * exposed to SceneRoot again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TriLibCore;
using UnityEngine;

namespace PeldaRel.AssetLoaders.ex
{
    public class am3dSceneloader
    {
        /// <summary>
        /// Null when nothing is loaded; Unity's null check also treats a destroyed object as false.
        /// </summary>
        private GameObject alreadyDeploySceneObject;

        /// <summary>
        /// 当前的场景id, 每次生成都会更改为一个不同的值, 以便标记
        /// 当前生成的游戏物体是网络接收来的, 还是单独启动. 
        /// </summary>
        private int parentHashCode;

        /// <summary>
        /// 当前加载的场景所表现出来的物理物体, 也可以说是对象碰撞体.
        /// </summary>
        EditorScenePhysicPart[] physics;
        /// <summary>
        /// Never returns null; it gives an empty array before the first load.
        /// </summary>
        public EditorScenePhysicPart[] LoadedScenePhysic => physics == null ? new EditorScenePhysicPart[0]:physics;

        /// <summary>
        /// 当前场景表现, 已加载的美术场景对象.
        /// </summary>
        public GameObject LevelArt => alreadyDeploySceneObject;


        /// <summary>
        /// 当前场景中加载出来的相机配置.
        /// </summary>
        public List<Transform> Cameras => cameras;

        /// <summary>
        /// 参考的场景配置
        /// </summary>
        public SceneConfiguration Reference { get; set; }
        /// <summary>
        /// 碰撞器合集
        /// </summary>
        Collider[] colliders= new Collider[0];
        /// <summary>
        /// 场景加载完成以后的一些事件
        /// </summary>
        List<UnityEventListener> onSceneLoaderListeners = new List<UnityEventListener>();
        bool convexCollider ;

        //桌子的一些相机坐标和灯光坐标
        //桌子的机械臂这边的坐标
        private List<Transform> lights = new List<Transform>();
        /// <summary>
        /// Filled from the children of both "cameras" and "camera" nodes.
        /// </summary>
        private List<Transform> cameras = new List<Transform>();
        private List<Transform> chairs = new List<Transform>();


        /// <summary>
        /// Unload runs before Reference is replaced, so the previous configuration's file is
        /// deleted rather than the new one. A missing prefab leaves nothing loaded.
        /// </summary>
        internal void Deploy(SceneConfiguration conf)
        {
            UnloadSceneIfLoaded();
            Reference = conf;
            var gado =  conf.GetPrefab();
            if (!gado)
            {
                EvravelDebug.LogError("无法加载场景入口, 跳过实例化场景.");
                return;
            }
            var hid = gado.GetHashCode(); //序列化时候直接赋值为预制体的地址
            Deploy(gado, hid);
        }

        /// <summary>
        /// Also unloads first; when reached from the other overload, that scene is already gone.
        /// </summary>
        public void Deploy(GameObject Scene, int hid)
        {
            UnloadSceneIfLoaded();
            GenerateLoadedSceneObject(Scene, hid);
        }

        /// <summary>
        /// A null config changes nothing. Otherwise the lighting module applies the environment,
        /// and its three ambient colours are copied onto GLI.AL.Value.
        /// </summary>
        public void UpdateEnv(SceneConfig config)
        {
            EvravelDebug.LogError("从Scene中恢复一下场景配置光照数据");
            if (config != null)
            {
                var conf = config.environment;

                //管理全局光照
                GlobalLighttingModule GLI = PeldaRelEditor.Editor.LightingModule;
                GLI.UpdateEnvironmentLightSetting(conf);

                var lightModule = GLI.AL.Value;
                lightModule.ambientSkyColor = conf.ambientSkyColor;
                lightModule.ambientEquatorColor = conf.ambientEquatorColor;
                lightModule.ambientGroundColor = conf.ambientGroundColor;
            }
        }

        /// <summary>
        /// Only ResourceContentSceneLocalPureAB content replaces Reference and flushes it; other
        /// content types are ignored.
        /// </summary>
        public void UpdateXmlFile(ResourceContentScene content)
        {
            if (content is ResourceContentSceneLocalPureAB)
            {
                var pab = content as ResourceContentSceneLocalPureAB;
                Reference = new SceneConfiguration(pab);
                Reference.Flush(null);
            }
        }

        /// <summary>
        /// 若场景存在 则触发销毁
        /// </summary>
        public void UnloadSceneIfLoaded()
        {
            if (CanUnloadScene())
                UnloadScene();
        }

        /// <summary>
        /// 发现已加载
        /// </summary>
        /// <returns></returns>
        internal bool CanUnloadScene()
        {
            // Uses Unity's object-to-bool conversion, which is false for null and for destroyed
            // objects.
            return alreadyDeploySceneObject ? true : false;
        }

        /// <summary>
        /// 现在已加载... 立刻清理掉
        /// </summary>
        public void UnloadScene()
        {
            // Destroy takes effect at the end of the frame. The field is nulled at once, so
            // CanUnloadScene returns false immediately.
            UnityEngine.Object.Destroy(alreadyDeploySceneObject);
            alreadyDeploySceneObject = null;
            Clear();
            var con = Reference;
            if (con != null)
            {
                var pat = con.Path;
                // Cache removal and file deletion share one try. An error is logged and not
                // rethrown, so unloading still counts as done.
                try
                {
                    PeldaRelEditor.Editor.cache.Root.Remove(con);
                    if (System.IO.File.Exists(pat))
                    {
                        System.IO.File.Delete(pat);
                    }
                }
                catch (Exception e)
                {
                    EvravelDebug.LogError("清理场景配置文件时候出现错误");
                    EvravelDebug.Exception(e);
                }
            }
        }

        /// <summary>
        /// 清理场景中内容
        /// </summary>
        private void Clear()
        {
            // Resets the collider data and sends the now-empty marker lists to SceneRoot, so its
            // point previews drop the old scene.
            colliders = new Collider[0];
            physics = new EditorScenePhysicPart[0];
            alreadyDeploySceneObject = null;
            cameras.Clear();
            lights.Clear();
            chairs.Clear();

            var sr = PeldaRelEditor.Editor.SceneRoot;
            sr.ExposeCameras(cameras);
            sr.ExposeLights(lights);
            sr.ExposeChairs(chairs);
            sr.RefreshPointPreviewScrollView();
        }

        /// <summary>
        /// 生成相应场景实体
        /// </summary>
        /// <param name="root"></param>
        /// <param name="hashCode"></param>
        private void GenerateLoadedSceneObject(GameObject root, int hashCode)
        {
            // Instantiated under SceneRoot.Levelart, renamed "LevelArt" and activated before any
            // processing.
            GameObject sceneObject = GameObject.Instantiate(root, PeldaRelEditor.Editor.SceneRoot.Levelart);
            sceneObject.name = "LevelArt";
            sceneObject.gameObject.SetActive(true);

            //在碰撞体生成之前... 处理一些可能会覆盖mesh的东西.如 生成之前默认关闭光源等.
            //其他会影响mesh的比如法线生成等等
            BeforeSceneObjectDeploy(sceneObject);

            // Both fields are set before the coroutine starts, because it reads
            // alreadyDeploySceneObject.
            alreadyDeploySceneObject = sceneObject;
            parentHashCode = hashCode;
            CoroutineProcessor.Begin(waitEditorReadyGenSceneObject(), "");
        }

        /// <summary>
        /// 等待渲染出现游戏物体以后, 创建额外游戏物体.
        /// </summary>
        /// <returns></returns>
        private IEnumerator waitEditorReadyGenSceneObject()
        {
            // Waits one end of frame before reading colliders. The `?.` leaves colliders null if
            // the scene was unloaded in between.
            yield return new WaitForEndOfFrame();
            colliders = alreadyDeploySceneObject?.GetComponentsInChildren<Collider>(true);
            // The `true` argument includes inactive children. Mesh colliders are built only when
            // the prefab has no colliders at all.
            if (colliders == null || colliders.Length == 0)
                AppendVisibleCollider();
            // Checked again because AppendVisibleCollider can still give an empty array, for
            // example when no mesh is readable.
            if (colliders == null || colliders.Length == 0)
            {
                //若原始模型没有带有相应mesh的网格碰撞体..
                //凸两个字, 会按照"所需参数"进行一定的凸状判断.
                if (convexCollider)
                    MakeConvexCollider();
            }

            //更合适的碰撞体检测. 为物理系统准备好的
            CreatePhysicInfo();

            // Listeners run only after the physics parts are built.
            OnSceneObjectLoaded();
        }

        /// <summary>
        /// 场景合成之前, 需要进行额外处理的内容
        /// </summary>
        /// <param name="obj"></param>
        private void BeforeSceneObjectDeploy(GameObject obj)
        {
            // Markers are collected before lights are handled.
            HandlePositions(obj);
            HandleLightsOptions(obj);
        }

        /// <summary>
        /// 分析相机摄像机特殊坐标议6等内容
        /// 对于从Blender导出的FBX文件.
        /// 可以加载其相机相对模型的偏移位置
        /// </summary>
        /// <param name="obj"></param>
        private void HandlePositions(GameObject obj)
        {
            // Transform.Find with a plain name looks only at direct children, and only the direct
            // children of that node are taken. A root child "cameras" with three children adds
            // three transforms; deeper descendants are skipped.
            lights.Clear();
            cameras.Clear();
            chairs.Clear();

            CollectTransforms(obj.transform, "lights", lights);
            CollectTransforms(obj.transform, "cameras", cameras);
            CollectTransforms(obj.transform, "camera", cameras);
            CollectTransforms(obj.transform, "chairs", chairs);

            var sr = PeldaRelEditor.Editor.SceneRoot;
            sr.ExposeCameras(cameras);
            sr.ExposeLights(lights);
            sr.ExposeChairs(chairs);
            sr.RefreshPointPreviewScrollView();
        }

        private void CollectTransforms(Transform root, string cname, List<Transform> lst)
        {
            var lr = root.Find(cname);
            if (lr)
            {
                var count = lr.childCount;
                for (int i = 0; i < count; i++)
                {
                    lst.Add(lr.GetChild(i));
                }
            }
        }

        /// <summary>
        /// 默认关闭模型中的全部
        /// 避免铸造额外碰撞体
        /// </summary>
        /// <param name="obj"></param>
        private void HandleLightsOptions(GameObject obj)
        {
            //取消导入两个光源灯 导致的卡顿.
            if (PeldaRelEditor.Editor.Setting.KeepSceneLightWhileSceneLoaded) return;
            // Without includeInactive, lights on inactive objects are not found. Only a
            // directional light named exactly "sun" is copied to the lighting module. Its whole
            // GameObject is then destroyed; other lights are left alone.
            var lightsInChildren = obj.GetComponentsInChildren<Light>();
            bool hasSun = false;
            foreach (var l in lightsInChildren)
            {
                switch (l.type)
                {
                    case LightType.Directional:
                        if (l.name == "sun")
                        {
                            hasSun = true;
                            PeldaRelEditor.Editor.LightingModule.CopyLight(l);
                            UnityEngine.Object.Destroy(l.gameObject);
                            continue;
                        }
                        break;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// 为场景中可读的网格添加网格碰撞体.
        /// </summary>
        private void AppendVisibleCollider()
        {
            //基础碰撞体加载
            MeshRenderer[] renderers = alreadyDeploySceneObject.GetComponentsInChildren<MeshRenderer>();
            List<MeshCollider> meshColliders = new List<MeshCollider>();
            // Each MeshRenderer whose MeshFilter has a readable shared mesh gets a MeshCollider
            // using that mesh. A failure is logged and that object is skipped.
            for (int i = 0, length = renderers.Length; i < length; ++i)
            {
                MeshFilter filter = renderers[i].GetComponent<MeshFilter>();
                if (filter && filter.sharedMesh && filter.sharedMesh.isReadable)
                {
                    try
                    {
                        MeshCollider collider = filter.gameObject.AddComponent<MeshCollider>();
                        collider.sharedMesh = filter.sharedMesh;
                        meshColliders.Add(collider);
                    }
                    catch (Exception e)
                    {
                        EvravelDebug.LogError("Apply Mesh Collider Error on " + filter?.name);
                        EvravelDebug.LogError(e?.Message);
                    }
                }
            }

            // colliders now holds only the colliders added here.
            colliders = meshColliders.ToArray();
        }

        private void OnSceneObjectLoaded()
        {
            PeldaRelEditor.Editor.Interactable.RegisterLevelart(alreadyDeploySceneObject);
            // Listeners no longer workable are removed from the list for good before the rest are
            // invoked.
            onSceneLoaderListeners.RemoveAll(i => !i.workable);
            foreach (var i in onSceneLoaderListeners)
                i.Callback.Invoke();
        }

        /// <summary>
        /// One physics part per collider, so no colliders gives an empty array.
        /// </summary>
        private void CreatePhysicInfo()
        {
            var count = colliders.Length;
            physics = new EditorScenePhysicPart[count];
            for (int i = 0; i < count; i++)
            {
                physics[i] = new EditorScenePhysicPart(colliders[i]);
            }
        }

        /// <summary>
        /// 将引擎没用任何碰撞器的场景, 铸造一层按照模型本身的碰撞体
        /// </summary>
        void MakeConvexCollider() 
        {
            // Only mesh colliders with readable meshes become convex.
            foreach (var c in colliders)
            {
                if (c is MeshCollider)
                {
                    var mc = c as MeshCollider;
                    if (mc.sharedMesh.isReadable && !(c is BoxCollider))
                    {
                        mc.convex = true;
                    }
                }
            }
        }
    }
}
