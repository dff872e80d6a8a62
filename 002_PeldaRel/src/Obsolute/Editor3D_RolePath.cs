/*
 * Edits a character's movement path in a 3D scene from pointer input. EditPath activates the
 * editor, stores an end-of-edit callback and binds a CharacterMotivate and its CharacterBehaviour
 * to the active RoleNaviPath. Each Run call then raycasts the pointer onto static colliders or the
 * y = 0 plane, moves a marker there, draws a preview segment and, on click, appends a timed
 * RoleNaviPathKey. A stop gesture hides the path and marker and fires the callback once.
 * PreviewPath draws a path in grey without key editing.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Cryptography;
using UnityEngine;
using System.Threading.Tasks;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using PeldaRel;
using static PeldaRelEditor;
using Task = System.Threading.Tasks.Task;

namespace Obsolute
{
    [Obsolete]
    public class Editor3D_RolePath : editorbase
    {
        public enum Mode
        {
            CreateNew,

            Edit
        }

        /// <summary>
        /// Horizontal plane through the origin. Hittest falls back to it when no static collider is
        /// hit, which gives a point at y = 0 with an upward normal.
        /// </summary>
        private static readonly Plane horizon = new Plane(Vector3.up, Vector3.zero);
        /// <summary>
        /// Static materials shared by every instance; each constructor call reloads and overwrites
        /// them.
        /// </summary>
        internal static        Material prefabMat;
        internal static        Material prefabMatActived;
        internal static        Material prefabMatHovered;

        /// <summary>
        /// True while the renderer's Enabled_3 flag is set; otherwise follows the base activation
        /// state isActived.
        /// </summary>
        internal bool Editing
        {
            get
            {
                if (Editor3D_RolePath.RoleRenderer.Enabled_3)
                {
                    return true;
                }
                else
                {
                    return isActived;
                }
            }
        }

        /// <summary>
        /// Role most recently passed to EditPath or PreviewPath; ClearPreviewPath resets it to
        /// null.
        /// </summary>
        private CharacterBehaviour lastSignedRole = null;

        /// <summary>
        /// Static colliders for pointer raycasts, recomputed each time EnablePathEditor runs, so
        /// Hittest only sees colliders present at that moment.
        /// </summary>
        private IVisionRaycastObject[] hittestTargets;

        /// <summary>
        /// Pressing this key ends editing through CanStopPathEditor.
        /// </summary>
        public KeyCode stopEditPath = KeyCode.Space;

        /// <summary>
        /// Loads the three path materials, looks up the scene's RoleNaviPathLineRenderer and
        /// creates the hidden marker from Prefabs/navipointArrow. Later members use Renderer
        /// directly, so a scene without a renderer only logs a message here.
        /// </summary>
        public Editor3D_RolePath()
        {
            prefabMat = ResMgr.Load<Material>("naviPathMaterial");
            prefabMatActived = ResMgr.Load<Material>("naviPathMaterialActived");
            prefabMatHovered = ResMgr.Load<Material>("naviPathMaterialHovered");
            EvravelDebug.LogError("_ongui_dialog_background");
            Renderer = Object.FindObjectOfType<RoleNaviPathLineRenderer>();
            if (!Renderer)
            {
                EvravelDebug.Log("无法找到渲染器,无法绘制agent path");
            }

            GameObject pointAgent = ResMgr.Load<GameObject>("Prefabs/navipointArrow");
            navPoint = Object.Instantiate<GameObject>(pointAgent);
            // The clone takes the prefab's name, which drops the "(Clone)" suffix Unity appends to
            // instances.
            navPoint.name = pointAgent.name;
            navPoint.gameObject.SetActive(false);
            EditorName = "角色行动线路编辑器 (Editor3D_RolePath)";
        }

        /// <summary>
        /// Returns the explicitly set path. When none is set, it logs and falls back to Renderer,
        /// caching it in m_Actived so later reads return the same object.
        /// </summary>
        RoleNaviPath ActivePath
        {
            get
            {
                if (!m_Actived)
                {
                    EvravelDebug.Log("No Active Path But refer this.");
                    m_Actived = Renderer;
                }

                return m_Actived;
            }
        }

        public static CharacterBehaviour LastSignedRole
        {
            get { return Editor3D_RolePath.Singleton.lastSignedRole; }
        }

        public static RoleNaviPathLineRenderer RoleRenderer
        {
            get { return Singleton.Renderer; }
        }

        public static Editor3D_RolePath Singleton { get; }

        internal static int IndexOf(w2sRoleNavPointAgent obj)
        {
            return Singleton.Renderer.IndexOf(obj);
        }

        internal static void UpdateGrey()
        {
            Singleton?.Renderer.DrawGrey();
        }

        internal static void MarkAsSelected(w2sRoleNavPointAgent agent)
        {
            Singleton?.markAsSelected(agent);
        }

        internal static List<w2sRoleNavPointAgent> GetActivedAgents()
        {
            return new List<w2sRoleNavPointAgent>(Singleton?.Renderer.GetDrawnAgents());
        }

        internal static w2sRoleNavPointAgent GetDrawnAgent(RoleNaviPathKey flag)
        {
            return Singleton?.Renderer.GetAgentByKey(flag);
        }

        /// <summary>
        /// Forgets the remembered role and asks the renderer to clear the grey drawing for
        /// reference. Nothing happens when Singleton is null.
        /// </summary>
        internal static void ClearPreviewPath(CharacterMotivate reference)
        {
            if (Singleton != null)
            {
                Singleton.lastSignedRole = null;
                Singleton.Renderer.ClearDrawGrey(reference);
            }
        }

        public static void EditPath(CharacterBehaviour ctrl, CharacterMotivate path,
            Action<CharacterMotivate> callback)
        {
            // The role is recorded before editPath runs, so LastSignedRole is already set while
            // editing starts.
            Editor3D_RolePath.Singleton.lastSignedRole = ctrl;
            Editor3D_RolePath.Singleton.editPath(ctrl, path, callback);
        }

        internal static void PreviewPath(CharacterMotivate reference, CharacterBehaviour owner)
        {
            Editor3D_RolePath.Singleton.lastSignedRole = owner;
            Editor3D_RolePath.Singleton.previewPath(reference);
            
        }


        /// <summary>
        /// Sets path visibility first, then picks a branch. With no active path or input disabled,
        /// it only checks for the stop gesture of grey preview mode, and only when the renderer's
        /// DrawthingsFrameCount is behind the current frame. Otherwise, while the base state is
        /// active, it runs one create-new editing step.
        /// </summary>
        public override void Run()
        {
            ActivePath?.SetVislble(CanRendererWork());
            if (!ActivePath || !isEnable)
            {
                if (RoleRenderer.Enabled_3 && RoleRenderer.DrawthingsFrameCount < Time.frameCount)
                {
                    PathEditorFunctionsEdit();
                }

                return;
            }

            if (isActived)
            {
                PathEditorFunctionsCreateNew();
            }
            else
            {
                Debug.LogWarning("WTF");
            }
        }

        protected override void onSetActived()
        {
            Renderer.gameObject.SetActive(true);
        }

        protected override void onSetDeactived()
        {
            // Closes the input gate before hiding the renderer, so a later Run takes the
            // early-return branch.
            isEnable = false;
            clear_exit_editor_button();
            Renderer.gameObject.SetActive(false);
        }

        private bool CanRendererWork()
        {
            return ActivePath != null && isEnable;
        }

        private void CompltePathEdit()
        {
            DisablePathEditor();
        }

        /// <summary>
        /// Hides everything first. It then moves the callback into a local and clears the field
        /// before invoking it, so the callback runs once per EnablePathEditor call even if it
        /// re-enters. A callback exception is logged rather than propagated, so SetDeactive still
        /// runs afterwards.
        /// </summary>
        public void DisablePathEditor()
        {
            pathEditorClear();

            Action callback = onEndEditCallback;
            onEndEditCallback = null;
            try
            {
                callback?.Invoke();
                onEndEditCallback = null;
            }
            catch (Exception e)
            {
                EvravelDebug.Exception(e);
            }

            EvravelDebug.LogError(nameof(DisablePathEditor));
            SetDeactive();
        }

        private void pathEditorClear()
        {
            navPoint?.gameObject.SetActive(false);
            isEnable = false;
            Renderer?.Hide();
            ActivePath?.Hide();
        }

        /// <summary>
        /// Deselects the previous agent and calls SetMatDirty on both the old and the new one.
        /// agent is dereferenced without a null check.
        /// </summary>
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

        private void disableButtonClickCallback()
        {
            StopPathEditor();
            EvravelDebug.Log($"StopPathEditor By button click");
        }

        /// <summary>
        /// Order matters: activate, store the callback, refresh the colliders used by Hittest, show
        /// the path, then schedule enablePointerEvent through CoroutineProcessor with 0.2f.
        /// </summary>
        public void EnablePathEditor(CharacterMotivate pathData, Action onfinished = null,
            Mode mode = Mode.CreateNew)
        {
            if (!isActived)
            {
                SetOn();
            }

            onEndEditCallback = onfinished;
            RecomputeStaticColliders();
            ActivePath.Show();

            CoroutineProcessor.Begin(enablePointerEvent, 0.2f);
            EvravelDebug.LogError("启用线路编辑器");
            enable_exit_editor_button();
        }

        /// <summary>
        /// Opens the input gate, hides the marker until the next hit and marks the path dirty.
        /// </summary>
        private void enablePointerEvent()
        {
            isEnable = true;
            navPoint.SetActive(false);
            ActivePath.SetDirty();
        }

        /// <summary>
        /// A waypoint is added only when input is enabled, a click happened and
        /// VisionMaskGraphic3D.pointerStay is true.
        /// </summary>
        private bool CanAddWayPoints()
        {
            return isEnable && UserInputUtility.Click && VisionMaskGraphic3D.pointerStay;
        }

        public void SetOn()
        {
            SetActive();
        }

        public void SetOff()
        {
            SetDeactive();

            DisablePathEditor();
        }

        /// <summary>
        /// Formats the length with two decimals and the time with one; e.g. 10 units at a base
        /// speed of 2 gives 10.00 and 5.0.
        /// </summary>
        private string GetTipsText()
        {
            float leng = GetDestnationLength();
            float time2Dest = leng / CharacterBehaviour.CHARACTER_MOVE_BASE_SPEED;
            return $"长度<color=orange>{leng.ToString("0.00")}</color>,需要耗时<color=orange>{time2Dest.ToString("0.0")}</color>秒";
        }

        private float GetMayUseTime()
        {
            return GetDestnationLength() / CharacterBehaviour.CHARACTER_MOVE_BASE_SPEED;
        }

        /// <summary>
        /// Distance to the last hit point from the last key, or from the role when there are no
        /// keys. HitPoint is updated only by PathEditorFunctionsCreateNew.
        /// </summary>
        private float GetDestnationLength()
        {
            if (ActivePath.KeyCount == 0)
            {
                return Vector3.Distance(ActivePath.Role.transform.position, HitPoint);
            }

            return Vector3.Distance(ActivePath[ActivePath.KeyCount - 1].position, HitPoint);
        }

        /// <summary>
        /// In grey preview mode the only action is leaving it: a stop gesture clears the preview
        /// with a null reference.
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
        /// One create-new step per Run call: stop gesture check first, then hit test and marker
        /// update, then a new key on click.
        /// </summary>
        private void PathEditorFunctionsCreateNew()
        {
            if (CanStopPathEditor())
            {
                StopPathEditor();
                return;
            }

            isEnable = true;
            if (Hittest(out RaycastHit info))
            {
                UpdateNavPointLocation(navPoint, info);
                HitPoint = info.point;
                if (CanAddWayPoints())
                {
                    CharacterMotivate motiv = ActivePath.Path;
                    // An empty path is first seeded with a key at the role's current pose and the
                    // player's current time, so the new point has a start to connect from.
                    if (motiv.Keys.Count == 0)
                    {
                        motiv.version++;
                        motiv.Keys.Add(new RoleNaviPathKey()
                        {
                            time = Player.Time.time,
                            position = ActivePath.Role.transform.position,
                            rotation = ActivePath.Role.transform.rotation
                        });
                    }

                    float now = ActivePath.Path.end;
                    Vector3 last = ActivePath.Role.transform.position;
                    Vector3 dest = info.point;
                    // Travel time is measured from the role's current position, not from the last
                    // key, and added to Path.end. E.g. end 4, role at origin, click at (6,0,0),
                    // base speed 2: time = 4 + 6 / 2 = 7.
                    float time2Dest = (dest - last).magnitude / CharacterBehaviour.CHARACTER_MOVE_BASE_SPEED;
                    RoleNaviPathKey psc = new RoleNaviPathKey()
                        { position = dest, rotation = Quaternion.identity, time = now + time2Dest };
                    // Seeding guarantees at least one key here, so the new key always faces from
                    // the previous key toward the click point.
                    if (motiv.Keys.Count > 0)
                    {
                        RoleNaviPathKey last2 = motiv.Keys[motiv.Keys.Count - 1];
                        Vector3 dir = (psc.position - last2.position).normalized;
                        psc.rotation = Quaternion.LookRotation(dir);
                    }

                    // version is bumped on every change to Keys, for the seed key and for this one
                    // alike.
                    motiv.version++;
                    motiv.Keys.Add(psc);
                    // Seeking to the new key's time moves playback to the end of the edited path.
                    Player.Seek(psc.time);
                    ActivePath.SetDirty();
                }

                // The preview segment runs from the last key, or from the role when there are no
                // keys, to the hit point. An empty array clears it when the pointer leaves.
                if (VisionMaskGraphic3D.pointerStay)
                {
                    if (ActivePath.KeyCount > 0)
                    {
                        Renderer.UpdatePreview(new[]
                            { ActivePath.Path.Keys[ActivePath.KeyCount - 1].position, info.point });
                    }
                    else
                    {
                        Renderer.UpdatePreview(new[] { ActivePath.Role.transform.position, info.point });
                    }
                }
                else
                {
                    Renderer.UpdatePreview(Array.Empty<Vector3>());
                }
            }

            return;
        }

        private void StopPathEditor()
        {
            CompltePathEdit();
        }

        private void RecomputeStaticColliders()
        {
            hittestTargets = VisionRaycastHelper.ComputeAllStaticColliders();
        }

        /// <summary>
        /// Tries the static colliders first and takes hits[0]. Otherwise it intersects the ray with
        /// the horizon plane and fills only point and normal. Returns false, with info left
        /// default, when the pointer is outside or the ray does not reach the plane ahead of it.
        /// </summary>
        public bool Hittest(out RaycastHit info)
        {
            info = default;
            if (VisionMaskGraphic3D.pointerStay)
            {
                Ray ray = UserInputUtility.mainCameraToScreenPointRay;
                if (VisionRaycastHelper.HittestStaticObjects(ray, hittestTargets, out var hits))
                {
                    info = hits[0];
                    return true;
                }
                else if (horizon.Raycast(ray, out var enter))
                {
                    info.point = ray.GetPoint(enter);
                    info.normal = Vector3.up;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Three stop gestures: a left click outside the pointer area, a right click inside it, or
        /// the stopEditPath key going down this frame.
        /// </summary>
        private bool CanStopPathEditor()
        {
            if (UserInputUtility.Click && !VisionMaskGraphic3D.pointerStay)
            {
                return true;
            }

            if (VisionMaskGraphic3D.pointerStay && UserInputUtility.RightClick)
            {
                return true;
            }

            return Input.GetKeyDown(stopEditPath);
        }

        /// <summary>
        /// Lifts the marker off the surface along the hit normal by 5% of its distance from the
        /// editor camera, e.g. 20 units away gives a lift of 1 unit. Its up axis points into the
        /// surface.
        /// </summary>
        internal static void UpdateNavPointLocation(GameObject navPoint, RaycastHit info)
        {
            var distory = Vector3.Distance(Editor.CameraModule.EditorCamera.transform.position, info.point);
            navPoint.transform.up = -info.normal;
            navPoint.transform.position = info.point + info.normal * 0.05f * distory;
        }

        /// <summary>
        /// Activates the editor and draws reference in grey without setting isEnable.
        /// </summary>
        private void previewPath(CharacterMotivate reference)
        {
            SetOn();
            Renderer.DrawGrey(reference);
              EvravelDebug.LogError("启用线路编辑器");
            enable_exit_editor_button();
        }

        /// <summary>
        /// The wrapped callback hands the same path object back, so the caller receives the edited
        /// keys. Existing keys are sorted by time and the player jumps to the last one before the
        /// path and role are bound.
        /// </summary>
        private void editPath(CharacterBehaviour ctrl, CharacterMotivate path, Action<CharacterMotivate> callback)
        {
            SetOn();
            EnablePathEditor(path, delegate { callback?.Invoke(path); }, Mode.CreateNew);
            //d设置路径之前
            if (path.Keys.Count > 0)
            {
                path.version++;
                path.Keys.Sort((a, b) => a.time.CompareTo(b.time));
                Player.Seek(path.Keys[path.Keys.Count - 1].time);
            }

            ActivePath.Path = path;
            ActivePath.Role = ctrl;

            enable_exit_editor_button();
        }

        internal void OnDeleteLastAgent()
        {
            ActivePath.OnDeleteLastKey();
        }

        /// <summary>
        /// Set by EnablePathEditor and consumed once by DisablePathEditor.
        /// </summary>
        Action onEndEditCallback;
        GameObject navPoint;
        int upTime;

        internal void clear_exit_editor_button()
        {
            EvravelDebug.LogError("clear_exit_editor_button");
        }

        private void enable_exit_editor_button()
        {
            EvravelDebug.LogError("enable_exit_editor_button");
        }

        /// <summary>
        /// Last pointer hit point, used for the length and time estimates.
        /// </summary>
        private Vector3 HitPoint;

        /// <summary>
        /// Currently selected agent, replaced by markAsSelected.
        /// </summary>
        private w2sRoleNavPointAgent currentActived;


        /// <summary>
        /// Cache behind ActivePath; its fallback assigns Renderer here.
        /// </summary>
        private RoleNaviPath m_Actived;

        private RoleNaviPathLineRenderer Renderer;

        /// <summary>
        /// Input gate: Run edits only while this is true. enablePointerEvent and
        /// PathEditorFunctionsCreateNew set it; pathEditorClear and deactivation clear it.
        /// </summary>
        private bool isEnable;

        private GUIStyle m_curStyle;

        private float m_right_downtime;
    }
}
