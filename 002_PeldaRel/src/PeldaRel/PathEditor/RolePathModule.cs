/*
 * Lets the user edit a character's movement path and its turns in the 3D scene through two editor
 * modules. For a path, EditPath records the character on the shared module, activates the module,
 * sorts the keys by time and picks Create-new or Edit mode. It enables pointer editing 0.2 s
 * later. PathEditorFunctionsCreateNew raycasts under the cursor, moves a marker arrow there, and
 * on a click appends a key whose time comes from distance over the base move speed. Finishing runs
 * the stored callback with the path and deactivates the module. RotatePathEditor turns a character
 * toward the cursor and, on confirm, records the turn in the history, either as a new two-key clip
 * or by changing an existing clip's end rotation.
 */
using CalraRio.Unity;

using System;
using System.Collections.Generic;

using UnityEngine;

using PeldaRel;
using PeldaRel.Module.Core;
using PeldaRel.PathEditor;
using PeldaRel.PathEditor.NewVersion;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel.PathEditor
{
    /// <summary>
    /// 描述角色路线编辑器
    /// </summary>
    public class GenericPathEditorModule : HotkeyModule
    {
        /// <summary>
        /// Key that ends editing in CanStopPathEditor, anywhere on screen; a right click ends it
        /// only while the pointer is over the scene view.
        /// </summary>
        public KeyCode stopEditPath = KeyCode.Space;
        /// <summary>
        /// Static, so each construction of this module reloads and overwrites all three shared
        /// materials.
        /// </summary>
        public static Material prefabMat;
        public static Material prefabMatActived;
        public static Material prefabMatHovered;

        /// <summary>
        /// 上次签到的角色
        /// </summary>
        private CharacterBehaviour lastSignedRole;

        /// <summary>
        /// 上次签到的角色
        /// </summary>
        public static CharacterBehaviour LastSignedRole => Singleton.lastSignedRole;


        /// <summary>
        /// 使用到的碰撞检测对象
        /// </summary>
        IVisionRaycastObject[] hittestTargets;
        /// <summary>
        /// Created in the constructor and also assigned to m_Actived, so the renderer and
        /// ActivePath are normally the same object.
        /// </summary>
        RoleNaviPathLineRenderer nviRenderer;

        /// <summary>
        /// Hit-tests the drawn path agents; it starts inactive and is switched on in onActived and
        /// off in onDeactived.
        /// </summary>
        PathKeypointAgentEditor keypointsMgr;
        internal PathKeypointAgentEditor KeypointsMgr => keypointsMgr;
        static readonly Plane horizon = new Plane(Vector3.up, Vector3.zero);

        /// <summary>
        /// Its UpdateModule runs on every update of this module, after the active path's visibility
        /// is refreshed.
        /// </summary>
        NewVersion.PathEditor pathEditorNew;

        public GenericPathEditorModule()
        {
            keypointsMgr = new PathKeypointAgentEditor();
            keypointsMgr.Actived = false;
            EvravelDebug.TODO("stopEditPath 改为可以配置项");

            prefabMat = ResMgr.Load<Material>("Materials/naviPathMaterial");
            prefabMatActived = ResMgr.Load<Material>("Materials/naviPathMaterialActived");
            prefabMatHovered = ResMgr.Load<Material>("Materials/naviPathMaterialHovered");
            EvravelDebug.Tips("旋转物件材质更新完毕.", "#5F6");

            // If the renderer cannot be created, construction continues and only a log line is
            // written.
            m_Actived = nviRenderer = RoleNaviPathLineRenderer.CreateInstance();
            if (!nviRenderer)
            {
                EvravelDebug.Log("无法找到渲染器,无法绘制agent path");
            }
            var pfbNavPoint = ResMgr.Load<GameObject>("Prefabs/navipointArrow");

            // The marker arrow is created once and stays hidden until a hit moves it; copying the
            // prefab name drops Unity's "(Clone)" suffix.
            navPoint = GameObject.Instantiate(pfbNavPoint);
            navPoint.name = pfbNavPoint.name;
            navPoint.gameObject.SetActive(false);

            ModuleName = "角色行动线路编辑器 (Editor3D_RolePath)";
            keypointsMgr.Render = nviRenderer;
            pathEditorNew = new NewVersion.PathEditor();
        }

        /// <summary>
        /// 激活的路线对象
        /// </summary>
        public RoleNaviPath ActivePath
        {
            // When m_Actived is missing or destroyed, it falls back to the renderer and logs. The
            // result is therefore null-like only when the renderer itself is missing.
            get
            {
                if (!m_Actived)
                {
                    EvravelDebug.Log("No Active Path But refer this.");
                    m_Actived = nviRenderer;
                }
                return m_Actived;
            }
        }

        /// <summary>
        /// 是否处于编辑状态<br/>
        /// 编辑状态的条件是 处于渲染状态（即RoleRenderer有激活） 或 处于激活状态（即如RolePathModule被激活）
        /// </summary>
        public bool Editing
        {
            // True while the renderer exists and reports Enabled_3; otherwise it follows the
            // module's own Actived flag.
            get
            {
                if (RoleRenderer && RoleRenderer.Enabled_3) return true;
                return Actived;
            }
        }

        public Mode EditorMode { get => editMode; }

        public bool IsEditPathEnable => isEditPathEnable;

        /// <summary>
        /// 路线渲染器
        /// </summary>
        public RoleNaviPathLineRenderer NviRenderer => nviRenderer;

        /// <summary>
        /// The active path is shown only while isEditPathEnable is set, so it stays hidden until
        /// enablePointerEvent runs and hides again after pathEditorClear.
        /// </summary>
        public override void UpdateModule()
        {
            base.UpdateModule();
            ActivePath?.SetVislble(CanRendererWork());
            pathEditorNew.UpdateModule();
        }

        protected override void QuickExit()
        {
            base.QuickExit();
            SetOff();
        }

        bool isEditPathEnable;
        Action onEndEditCallback;

        /// <summary>
        /// The two SafeRun blocks are separate, so a failure while showing the tip bar still lets
        /// the stage and scene editors' hit-test selection be turned off.
        /// </summary>
        protected override void onActived()
        {
            EvravelDebug.Tips("激活线路编辑器触发");

            nviRenderer.gameObject.SetActive(true);
            Program.SafeRun(() =>
            {
                string tipText =
                "编辑提示: 点击 <color=\"#FF5E04\">(鼠标左键)</color> 可添加路径; <color=\"#FF5E04\">(鼠标右键)</color> 或 <color=\"#FF5E04\">(空格)</color> 可快速完成";
                // The tip bar's finish action is CompltePathEdit, so closing the tip ends editing
                // and runs the end callback.
                Editor.NavigationBar.ShowEditTip(tipText, true, CompltePathEdit);
                keypointsMgr.SetModuleActive(true);
            }, "安全运行的时候发生了错误");

            Program.SafeRun(() =>
            {
                PeldaRelEditor.Editor.StageEditor.AllowHitestSelect = false;
                PeldaRelEditor.Editor.SceneEditor.AllowHitestSelect = false;
            }, "安全运行的时候发生了错误");
        }

        /// <summary>
        /// Mirrors onActived: pointer editing is turned off, and hit-test selection in the stage
        /// and scene editors is restored.
        /// </summary>
        protected override void onDeactived()
        {
            EvravelDebug.Tips("关闭线路编辑器触发");
            isEditPathEnable = false;
            Program.SafeRun(() =>
            {
                keypointsMgr.SetModuleActive(false);
                Editor.NavigationBar.HideEditTip();
                nviRenderer.gameObject.SetActive(false);
            }, "安全运行的时候发生了错误");

            Program.SafeRun(() =>
            {
                PeldaRelEditor.Editor.StageEditor.AllowHitestSelect = true;
                PeldaRelEditor.Editor.SceneEditor.AllowHitestSelect = true;
            }, "安全运行的时候发生了错误");
        }

        bool CanRendererWork() => ActivePath != null && isEditPathEnable;

        public void CompltePathEdit() => DisablePathEditor();

        /// <summary>
        /// The callback is moved to a local and the field is cleared before the call, so a
        /// reentrant call finds no callback. Exceptions from the callback are logged, and the
        /// module is still deactivated afterwards.
        /// </summary>
        public void DisablePathEditor()
        {
            pathEditorClear();

            var action = onEndEditCallback;
            onEndEditCallback = null;
            try
            {
                action?.Invoke();
                onEndEditCallback = null;
            }
            catch (Exception ex)
            {
                EvravelDebug.Exception(ex);
            }

            EvravelDebug.Log("DisablePathEditor", "#0f0");
            SetModuleActive(false);
        }

        /// <summary>
        /// Hides the marker, turns pointer editing off, and hides both the renderer and the active
        /// path, which are often the same object.
        /// </summary>
        private void pathEditorClear()
        {
            navPoint?.gameObject.SetActive(false);
            isEditPathEnable = false;
            nviRenderer?.Hide();
            ActivePath?.Hide();
        }

        internal static int IndexOf(w2sRoleNavPointAgent obj)
        {
            return Singleton.nviRenderer.IndexOf(obj);
        }

        /// <summary>
        /// The null-conditional guards only Singleton; nviRenderer is dereferenced directly.
        /// </summary>
        internal static void UpdateGrey() => Singleton?.nviRenderer.DrawGrey();

        /// <summary>
        /// markAsSelected first deselects the previous agent, then marks both agents' materials
        /// dirty so both redraw. Passing the same agent again deselects it and then keeps it as
        /// current.
        /// </summary>
        w2sRoleNavPointAgent currentActived;
        private void markAsSelected(w2sRoleNavPointAgent agent)
        {
            if (currentActived)
            {
                currentActived.onDeselected();
                currentActived.SetMatDirty();
            }
            currentActived = agent;
            currentActived.SetMatDirty();
        }

        internal static void MarkAsSelected(w2sRoleNavPointAgent agent) => Singleton?.markAsSelected(agent);

        /// <summary>
        /// Returns a new list, so changes to it do not alter the renderer's own collection.
        /// </summary>
        internal static List<w2sRoleNavPointAgent> GetActivedAgents() => new List<w2sRoleNavPointAgent>(Singleton?.nviRenderer.GetDrawnAgents());

        internal static w2sRoleNavPointAgent GetDrawnAgent(RoleNaviPathKey flag) => Singleton?.nviRenderer.GetAgentByKey(flag);

        /// <summary>
        /// Runs 0.2 s after editPath: it turns pointer editing on, keeps the marker hidden and
        /// marks the path for redraw.
        /// </summary>
        void enablePointerEvent()
        {
            isEditPathEnable = true;
            navPoint.SetActive(false);
            ActivePath.SetDirty();
        }

        /// <summary>
        /// A waypoint can be added only when pointer editing is on and the pointer is over the
        /// scene view.
        /// </summary>
        private bool CanAddWayPoints() => isEditPathEnable && VisionMaskGraphic3D.pointerStay;

        public void SetOn() => SetModuleActive(true);

        /// <summary>
        /// SetModuleActive(false) is called twice: once directly and once again at the end of
        /// DisablePathEditor, which also runs the end callback.
        /// </summary>
        public void SetOff()
        {
            SetModuleActive(false);
            DisablePathEditor();
        }

        /// <summary>
        /// Time is distance over base speed; for example, if the base speed were 2, a 5 m distance
        /// gives length "5.00" and time "2.5".
        /// </summary>
        private string GetTipsText()
        {
            float dis = GetDestnationLength();
            float tim = dis / CharacterBehaviour.CHARACTER_MOVE_BASE_SPEED;
            return "长度<color=orange>" + dis.ToString("0.00") + "</color>,需要耗时<color=orange>" + tim.ToString("0.0") + "</color>秒";
        }
        private float GetMayUseTime()
        {
            return GetDestnationLength() / CharacterBehaviour.CHARACTER_MOVE_BASE_SPEED;
        }

        /// <summary>
        /// Measures to the last hit point, starting from the character when the path has no keys
        /// and from the last key otherwise.
        /// </summary>
        private float GetDestnationLength()
        {
            if (ActivePath.KeyCount == 0)
            {
                return Vector3.Distance(ActivePath.Role.transform.position, HitPoint);
            }
            else
            {
                return Vector3.Distance(ActivePath[ActivePath.KeyCount - 1].position, HitPoint);
            }
        }

        private GenericPathEditorModule.Mode editMode;
        private GameObject navPoint;
        /// <summary>
        /// Updated by PathEditorFunctionsCreateNew on every successful hit; it is read by
        /// GetDestnationLength.
        /// </summary>
        private Vector3 HitPoint;

        /// <summary>
        /// Handles only the stop input: it forgets the signed character and clears the grey
        /// preview, without running the end callback.
        /// </summary>
        private void PathEditorFunctionsEdit()
        {
            if (CanStopPathEditor())
            {
                ClearPreviewPath(null);
                return;
            }
        }

        /// <summary>
        /// The stop check comes first, so a right click or the stop key ends editing before any
        /// raycast or key is added.
        /// </summary>
        private void PathEditorFunctionsCreateNew()
        {
            if (CanStopPathEditor())
            {
                StopPathEditor();
                return;
            }
            isEditPathEnable = true;

            RaycastHit info; bool hited = Hittest(out info);
            if (hited)
            {
                UpdateNavPointLocation(info);
                HitPoint = info.point;
                // A key is added only on a click while CanAddWayPoints holds.
                if (CanAddWayPoints() && UserInputUtility.Click)
                {
                    CharacterMotivate path = ActivePath.Path;
                    // An empty path first gets a start key at the character's current position and
                    // rotation and the player's current time.
                    if (path.Keys.Count == 0)//插入起点
                    {
                        path.version++;
                        path.Keys.Add(new RoleNaviPathKey()
                        {
                            time = Player.Time.time,
                            position = ActivePath.Role.transform.position,
                            rotation = ActivePath.Role.transform.rotation
                        });
                    }

                    //添加路径
                    float t1 = ActivePath.Path.end;

                    // The new key's time is the path end plus the straight distance from the
                    // character's current position, not from the last key, divided by the base
                    // speed. For example, with an end of 3 s, a distance of 4 m and a speed of 2,
                    // the new time is 5 s.
                    Vector3 p0 = ActivePath.Role.transform.position;
                    Vector3 p1 = info.point;

                    float dt = (p1 - p0).magnitude / CharacterBehaviour.CHARACTER_MOVE_BASE_SPEED;//默认每秒行进2米
                    RoleNaviPathKey addPoint = new RoleNaviPathKey()
                    {
                        position = p1,
                        rotation = Quaternion.identity,
                        time = t1 + dt
                    };

                    // Because a start key was just inserted into an empty path, this branch always
                    // runs; the facing points from the previous last key toward the new point.
                    if (path.Keys.Count > 0)
                    {
                        RoleNaviPathKey end = path.Keys[path.Keys.Count - 1];
                        Vector3 dir = (addPoint.position - end.position).normalized;

                        // A step with no horizontal component keeps the identity rotation;
                        // otherwise only the yaw from LookRotation is kept.
                        if (dir.x != 0 || dir.z != 0)
                        {
                            addPoint.rotation = Quaternion.LookRotation(dir);
                            Vector3 euler = addPoint.rotation.eulerAngles; ;
                            euler.x = 0;
                            euler.z = 0;
                            addPoint.rotation = Quaternion.Euler(euler);
                        }
                        else
                            addPoint.rotation = Quaternion.identity;
                    }

                    // The version is bumped before the key list changes; the player then seeks to
                    // the new key and the path is marked for redraw.
                    path.version++;
                    path.Keys.Add(addPoint);
                    Player.Seek(addPoint.time);
                    ActivePath.SetDirty();
                }

                // The preview segment runs from the last key, or from the character when there are
                // no keys, to the hovered point. When the pointer leaves the scene view,
                // UpdatePreview is called with no points.
                if (VisionMaskGraphic3D.pointerStay)
                {
                    if (ActivePath.KeyCount > 0)
                    {
                        nviRenderer.UpdatePreview(new Vector3[]
                        {
                            ActivePath.Path.Keys[ActivePath.KeyCount - 1].position,
                            info.point
                        });
                    }
                    else
                    {
                        nviRenderer.UpdatePreview(new Vector3[]
                        {
                            ActivePath.Role.transform.position,
                            info.point
                        });
                    }
                }
                else
                {
                    nviRenderer.UpdatePreview();
                }
            }
        }

        private void StopPathEditor() => CompltePathEdit();

        /// <summary>
        /// Called once at the start of each editPath.
        /// </summary>
        private void RecomputeStaticColliders()
        {
            hittestTargets = VisionRaycastHelper.ComputeAllStaticColliders();
        }
        /// <summary>
        /// 检查是否碰撞,排除目标对象
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool Hittest(out RaycastHit info)
        {
            // The last signed character's transform is passed as excluded to the camera hit test.
            // The method returns false with a default hit when the pointer is outside the scene
            // view.
            info = new RaycastHit();
            EvravelDebug.TODO("应该放弃使用此检测方法, 因为有些检测对象需要被忽略.");
            if (VisionMaskGraphic3D.pointerStay)
            {
                return Editor.CameraModule.RunHitTestByCursorScience(out info, new Transform[]
                {
                        lastSignedRole?.transform
                });
            }
            return false;

        }

        private bool CanStopPathEditor()
        {

            if (VisionMaskGraphic3D.pointerStay)
            {
                if (UserInputUtility.RightClick) return true;
            }

            if (UnityEngine.Input.GetKeyDown(stopEditPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新导航点位置
        /// </summary>
        internal void UpdateNavPointLocation(RaycastHit info)
        {
            // The arrow's up axis points into the surface. Its offset along the normal grows with
            // camera distance: a hit 20 m from the camera is lifted 0.05 * 20 = 1 m.
            float dis = Vector3.Distance(
                Editor.CameraModule.EditorCamera.transform.position, info.point);
            navPoint.transform.up = -info.normal;
            navPoint.transform.position = info.point + info.normal * 0.05f * dis;
        }

        /// <summary>
        /// 清理预览路线
        /// </summary>
        /// <param name="reference"></param>
        private void clearPreviewPath(CharacterMotivate reference)
        {
            nviRenderer.ClearDrawGrey(reference);
            EvravelDebug.Tips("清理线路预览");
        }

        /// <summary>
        /// Activates the module and draws the reference path in grey.
        /// </summary>
        private void previewPath(CharacterMotivate reference)
        {
            SetOn();
            nviRenderer.DrawGrey(reference);
            EvravelDebug.LogError("启用线路编辑器");
        }

        public static RoleNaviPathLineRenderer RoleRenderer => Singleton.nviRenderer;
        /// <summary>
        /// Resolved through the editor on every access rather than cached.
        /// </summary>
        public static GenericPathEditorModule Singleton => PeldaRelEditor.Editor.RolePathModule;
        internal void ClearPreviewPath(CharacterMotivate reference)
        {
            lastSignedRole = null;
            clearPreviewPath(reference);
        }

        /// <summary>
        /// The character is recorded before editing starts, so Hittest excludes it from the ray.
        /// </summary>
        public static void EditPath(CharacterBehaviour ctrl, CharacterMotivate path, Action<CharacterMotivate> callback)
        {
            Singleton.lastSignedRole = ctrl;
            Singleton.editPath(ctrl, path, callback);
        }

        internal static void PreviewPath(CharacterMotivate reference, CharacterBehaviour owner)
        {
            Singleton.lastSignedRole = owner;
            Singleton.previewPath(reference);
        }

        /// <summary>
        /// 编辑线路
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="path"></param>
        /// <param name="callback"></param>

        private void editPath(CharacterBehaviour ctrl, CharacterMotivate path, Action<CharacterMotivate> callback)
        {
            EvravelDebug.LogError("启用线路编辑器");
            
            SetOn();
            
            // Keys are sorted by time and the player is clamped into the key range. For example,
            // keys from 2 s to 8 s with the player at 10 s seek to 8 s.
            if (path.Keys.Count > 0)
            {
                path.version++;
                path.Keys.Sort((RoleNaviPathKey a, RoleNaviPathKey b) => a.time.CompareTo(b.time));

                float srt = path.Keys[0].time;
                float end = path.Keys[path.Keys.Count - 1].time;

                if (Player.Time.time > end || Player.Time.time < srt)
                {
                    Player.Seek(Mathf.Clamp(Player.Time.time, srt, end));
                }
            }

            ActivePath.Path = path;
            ActivePath.Role = ctrl;

            // At least two keys selects Edit mode; zero or one key selects CreateNew.
            bool needEditPath = path.Keys != null && path.Keys.Count > 1;

            // Wraps the caller's callback so it receives this path; DisablePathEditor runs it
            // once.
            onEndEditCallback = () => callback?.Invoke(path);

            editMode = needEditPath ? Mode.Edit : Mode.CreateNew;
            nviRenderer.SetEditMode(editMode);
            RecomputeStaticColliders();
            ActivePath.Show();

            // Until this delayed call runs, CanAddWayPoints is false and UpdateModule keeps the
            // path hidden.
            CoroutineProcessor.Begin(enablePointerEvent, 0.2f, "", false);
        }

        /// <summary>
        /// 激活状态的线路对象
        /// </summary>
        RoleNaviPath m_Actived;


        public enum Mode
        {
            CreateNew, Edit
        }

        internal void OnDeleteLastAgent()
        {
            ActivePath.OnDeleteLastKey();
        }
    }

    /// <summary>
    /// Finds the drawn path agent under the scene-view mouse ray and selects it on a mouse-down.
    /// </summary>
    internal class PathKeypointAgentEditor : EditorModule
    {
        public RoleNaviPathLineRenderer Render;

        public PathKeypointAgentEditor()
        {
            ModuleName = "线路描述 - 代理小人编辑器";
        }

        /// <summary>
        /// The nearest hit, by smallest HitDistance, becomes PointerHited, and no hit sets it to
        /// null. A mouse-down replaces the selection with it, even when it is null. If there are no
        /// drawn agents, the method returns early and PointerHited keeps its previous value.
        /// </summary>
        public override void UpdateModule()
        {
            var mouseRay = Editor.CameraModule.SceneViewPortToRay;

            Comparison<RayCastResult<w2sRoleNavPointAgent>> sortByCamDistance = (x, y) =>
            {
                return x.HitDistance.CompareTo(y.HitDistance);
            };

            var drawnagents = Render?.GetDrawnAgents();
            if (drawnagents == null)
            {
                return;
            }
            List<w2sRoleNavPointAgent> candidates = new List<w2sRoleNavPointAgent>(drawnagents);
            var hited = VisionRaycastHelper.RayCastAll(mouseRay, candidates);


            if (hited.Count > 0)
            {
                hited.Sort(sortByCamDistance);
                w2sRoleNavPointAgent.PointerHited = hited[0].item;
            }
            else w2sRoleNavPointAgent.PointerHited = null;

            if (UserInputUtility.GetDown(0))
            {
                Editor.Selection.Select(w2sRoleNavPointAgent.PointerHited, SelectionMode.Replace);
            }
        }

        protected override void onDeactived()
        {

        }
    }
}

namespace PeldaRel.PathEditor
{
    /// <summary>
    /// 描述物体旋转的路线编辑器
    /// </summary>
    public class RotatePathEditor : HotkeyModule
    {
        public CharacterBehaviour Role { get; private set; }
        /// <summary>
        /// The pointer marker is instantiated once at 0.05 scale; later updates rescale it by hit
        /// distance.
        /// </summary>
        public RotatePathEditor()
        {
            ModuleName = "角色旋转编辑器";
            SetModuleActive(false);

            starObject = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Pointer")).transform;
            starObject.localScale = Vector3.one * 0.05f;
        }

        /// <summary>
        /// Captured when editing starts; cancel restores it, and insert uses it as the first key's
        /// rotation.
        /// </summary>
        Quaternion rotation_from;
        /// <summary>
        /// Set by CreateRotate (insert a new clip) or MakeChagneRotate (change an existing clip).
        /// </summary>
        Action comfirmEdit,
            cancelEdit;

        /// <summary>
        /// The hit test runs only while the pointer is over the scene view; otherwise hitpoint
        /// keeps its last value. The marker scales with hit distance, so 10 m gives 1.0, and it
        /// spins once per second. The character is turned to face it on the horizontal plane only.
        /// </summary>
        public override void UpdateModule()
        {
            base.UpdateModule();
            if (VisionMaskGraphic3D.pointerStay) RunHittest();

            if (starObject && starObject.gameObject.activeInHierarchy)
            {
                starObject.transform.localScale = hitdistance*0.1f * Vector3.one;
                starObject.position = hitpoint;
                starObject.eulerAngles = Vector3.up * (Time.time % 1) * 360;


                EvravelDebug.LogError("POINTING");
                Vector3 direction = starObject.position - Role.transform.position;
                direction.y = 0;
                direction.Normalize();
                Role.transform.localRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
            else EvravelDebug.LogError("NO POINTING");

            // Left click confirms and right click cancels. SafeRun contains exceptions, so exit
            // still runs, and it runs after the action so Role is still set when the action uses
            // it.
            if (UserInputUtility.GetDown(0))
            {
                Program.SafeRun(comfirmEdit, "安全运行的时候发生了错误");
                exit();
            }
            else if (UserInputUtility.GetDown(1))
            {
                Program.SafeRun(cancelEdit, "安全运行的时候发生了错误");
                exit();
            }
        }

        protected override void QuickExit()
        {
            base.QuickExit();
            exit();
        }

        private void cancelAndCancelInsert()
        {
            EvravelDebug.LogError("取消, 并退出");
        }

        /// <summary>
        /// Builds a two-key clip at the character's position that turns from rotation_from to the
        /// current rotation over 0.35 s; at time 4 the keys sit at 4 s and 4.35 s. The history
        /// callback adds or removes the clip from the character's list and refreshes the timeline.
        /// Redo applies it now and seeks to the end key.
        /// </summary>
        private void comfirmAndInsert()
        {
            var rotation_to = Role.transform.rotation;
            var position = Role.transform.position;
            var time = Player.Time.time;
            CharacterMotivate p = new CharacterMotivate()
            {
                 
            };

            float time_delta = 0.35f;

            p.Keys.Add(new RoleNaviPathKey()
            {
                 
                position = position,
                rotation = rotation_from,
                time = time
            });


            p.Keys.Add(new RoleNaviPathKey()
            {
                 
                position = position,
                rotation = rotation_to,
                time = time_delta+time
            });
            p.version++;

            CharacterBehaviour ref_role = Role;
            var action = Editor.History.CreateRecord_AUTO(p, true, false, (clip, val) =>
            {
                if (val)
                {
                    ref_role.TransCtrl.GetList().Add(clip);
                    ref_role.GetRegisteredTimeline.pathTimeline.RefreshPathDataToTimeline();
                    Player.Seek(clip.Keys[1].time);
                }
                else
                {
                    ref_role.TransCtrl.GetList().Remove(clip);
                    ref_role.GetRegisteredTimeline.pathTimeline.RefreshPathDataToTimeline();
                }
                return true;
            });


            action.Redo();

            EvravelDebug.LogError("确认, 并退出");
        }

        /// <summary>
        /// The history record sets the second key's rotation of targetClip to the new value or back
        /// to the old one. Redo applies the new rotation immediately.
        /// </summary>
        private void comfirmUpdateRotateAction()
        {
            var history = Editor.History;
            var path = Role.TransCtrl.GetList();

            CharacterBehaviour ref_role = Role;
            Func<CharacterMotivate, Quaternion, bool> SetValue =
                (clip, val) =>
                {
                    clip.Keys[1].rotation = val;
                    ref_role.GetRegisteredTimeline.pathTimeline.RefreshPathDataToTimeline();
                    Player.Seek(clip.Keys[1].time);
                    return true;
                };

            Quaternion to = Role.transform.rotation, from = rotation_from;

            history.CreateRecord_AUTO(targetClip, to, from, SetValue).Redo();
        }

        /// <summary>
        /// Puts the character back to the rotation captured when editing began.
        /// </summary>
        private void cancelUpdateRotateAction()
        {
            Role.transform.localRotation = rotation_from;
        }


        /// <summary>
        /// Clears Role and targetClip and then deactivates, so confirm or cancel must run before
        /// this.
        /// </summary>
        private void exit()
        {
            Role = null;
            targetClip = null;
            onSetExitRotateEditor();
        }

        /// <summary>
        /// Set by RunHittest, lifted 0.05 above the hit surface.
        /// </summary>
        Vector3 hitpoint;
        float hitdistance;

        bool hitted = false;

        /// <summary>
        /// Edits an existing clip's turn; it clears the editor selection and keeps the clip for the
        /// confirm step.
        /// </summary>
        internal void MakeChagneRotate(CharacterBehaviour role, CharacterMotivate clip)
        {
            Role = role;
            SetModuleActive(true);
            rotation_from = role.transform.rotation;
            Editor.Select(null);
            comfirmEdit = comfirmUpdateRotateAction;
            cancelEdit = cancelUpdateRotateAction;
            this.targetClip = clip;
        }

        /// <summary>
        /// Starts a new turn; targetClip is left unset because confirming creates a new clip.
        /// </summary>
        internal void CreateRotate(CharacterBehaviour role)
        {
            Role = role;
            SetModuleActive(true);
            rotation_from = role.transform.rotation;
            Editor.Select(null);
            comfirmEdit = comfirmAndInsert;
            cancelEdit = cancelAndCancelInsert;
        }

        Transform starObject;
        protected override void onDeactived()
        {
            base.onDeactived();
            Editor.NavigationBar.HideEditTip();
            if (starObject)
            {
                starObject.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 旋转的目标片段
        /// </summary>
        CharacterMotivate targetClip;

        /// <summary>
        /// The tip bar's exit action only deactivates the module; it runs neither confirm nor
        /// cancel.
        /// </summary>
        protected override void onActived()
        {
            base.onActived();
            Program.SafeRun(() =>
            {
                string color = "#FF5E04";
                string tips =
                    "编辑提示: 移动" + VisionHelper.u_color("鼠标", color) +
                    " , 角色将朝该方向望去\n 鼠标" + VisionHelper.u_color("左键确认", color) +
                    "旋转操作, 鼠标" + VisionHelper.u_color("右键取消", color) + "旋转操作";
                Editor.NavigationBar.ShowEditTip(tips, true, onSetExitRotateEditor);
            }, "安全运行的时候发生了错误");

            if (starObject)
            {
                starObject.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Static objects are tried first, then the ground plane. With no hit, hitted is false and
        /// the previous hitpoint is kept.
        /// </summary>
        private void RunHittest()
        {
            Ray mouseRay = Editor.CameraModule.SceneViewPortToRay;
            hitted = false;
            if (VisionRaycastHelper.HittestStaticObjects(mouseRay, out RaycastHit info))
            {
                hitted = true;
                this.hitpoint = info.point + Vector3.up * 0.05f;
                this.hitdistance = info.distance;
            }
            else if (CharacterDeployHelper.Ground.Raycast(mouseRay, out float distance))
            {
                hitted = true;
                this.hitpoint = mouseRay.GetPoint(distance) + Vector3.up * 0.05f;
                this.hitdistance = distance;
            }
        }

        private void onSetExitRotateEditor()
        {
            EvravelDebug.LogError("QUIT");
            SetModuleActive(false);
        }
    }
}
