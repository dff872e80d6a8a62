/*
 * Runs role path editing on each editor update. It refreshes the static raycast targets and casts
 * the viewport ray against them and the ground. Depending on the RolePathModule's mode, it then
 * either moves the nav preview and adds a key on click, or passes control to the keypoint manager.
 * The path, mode, renderer and enable flag all live on RolePathModule; this module keeps only the
 * hit targets, the last hit point and the stop key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.Module.Core;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace PeldaRel.PathEditor.NewVersion
{
    /// <summary>
    /// The path editor.
    /// </summary>
    public class PathEditor : EditorModule
    {

        bool needToUpdateColliders = false;

        IVisionRaycastObject[] hittestTargets;

        #region data

        public KeyCode stopEditPath = KeyCode.Space;

        #endregion

        /// <summary>
        /// Set on each interaction frame; on a miss it becomes the zero vector, because Hittest
        /// returns a default hit.
        /// </summary>
        Vector3 HitPoint;

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:PeldaRel.PathEditor.PathEditor"/> is running.
        /// </summary>
        /// <value><c>true</c> if is running; otherwise, <c>false</c>.</value>
        public bool isRunning => Actived;

        RoleNaviPath ActivePath => Editor.RolePathModule.ActivePath;
        GenericPathEditorModule.Mode CurrentMode => Editor.RolePathModule.EditorMode;

        bool IsEditPathEnable => Editor.RolePathModule.IsEditPathEnable;

        RoleNaviPathLineRenderer NviRenderer => Editor.RolePathModule.NviRenderer;

        /// <summary>
        /// Order matters: RunSceneInteraction updates HitPoint before UpdatePathEditorDisplay draws
        /// the preview from it. Colliders are recomputed on every call because the flag is set just
        /// before the check.
        /// </summary>
        public override void UpdateModule()
        {
            needToUpdateColliders = true;

            if (needToUpdateColliders)
            {
                RecomputeStaticColliders();
            }

            this.RunSceneInteraction();

            this.UpdatePathEditorDisplay();

            SyncDatasToCharacter();
        }

        void SyncDatasToCharacter()
        {
        }

        void UpdatePathEditorDisplay()
        {
            // Over the 3D view, the preview runs from the last key, or from the role when the path
            // has no keys, to the hit point. Otherwise the parameterless UpdatePreview call is
            // used.
            if (VisionMaskGraphic3D.pointerStay)
            {
                if (ActivePath.KeyCount > 0)
                {
                    NviRenderer.UpdatePreview(ActivePath.Path.Keys[ActivePath.KeyCount - 1].position, HitPoint);
                }
                else
                {
                    NviRenderer.UpdatePreview(ActivePath.Role.transform.position, HitPoint);
                }
            }
            else
            {
                NviRenderer.UpdatePreview();
            }

        }

        void RunSceneInteraction()
        {
            if (!VisionMaskGraphic3D.pointerStay)
            {
                return;
            }
            // A right click over the view or the stop key clears the preview and skips hit testing
            // for this frame.
            if (CanStopPathEditor())
            {
                //停止当前逻辑会直接清理预览数据
                Editor.RolePathModule.ClearPreviewPath(null);
                return;
            }


            var succ = Hittest(out RaycastHit hit);

            HitPoint = hit.point;

            // Visible only when a path exists and path editing is enabled.
            ActivePath?.SetVislble(CanRendererWork());

            switch (CurrentMode)
            {
                // A miss skips both the nav point update and key creation.
                case GenericPathEditorModule.Mode.CreateNew:
                    //如果没找到目标 就直接跳过刷新内容

                    if (succ)
                    {
                        Editor.RolePathModule.UpdateNavPointLocation(hit);

                        if (UserInputUtility.Click)
                        {
                            CreateANewPoint(hit);
                        }
                    }

                    break;
                // Edit mode returns here, so this method does not mark the path dirty in that
                // mode.
                case GenericPathEditorModule.Mode.Edit:
                    Editor.RolePathModule.KeypointsMgr.UpdateModule();
                    return;
                default:
                    EvravelDebug.Tips("WTF");
                    break;
            }

            // Reached for CreateNew and unknown modes, so the path is marked dirty every such
            // frame, even without a click.
            ActivePath.SetDirty();

        }

        void CreateANewPoint(RaycastHit hit)
        {
            EvravelDebug.Log("创建一个新的路径点", "#0f0");

            //插入到路径里面
            var navibehaviour = ActivePath.Path;

            // On an empty path, the first click also seeds a key at the role's current pose and
            // the player's time.
            if (navibehaviour.Keys.Count == 0)
            {
                navibehaviour.version += 1;
                navibehaviour.Keys.Add(new RoleNaviPathKey()
                {
                    time = Player.Time.time,
                    position = ActivePath.Role.transform.position,
                    rotation = ActivePath.Role.transform.rotation,
                });
            }

            // Read after any seed key is added.
            var prevtime = ActivePath.Path.end;

            //计算向量
            var startPoint = ActivePath.Role.transform.position;
            var endPoint = hit.point;
            var rawDir = (hit.point - startPoint);
            var distence = (endPoint - startPoint).magnitude;


            // Used as a time span: the new key lands distance/2 after the path end, measured from
            // the role, not the last key. For example, a point 6 units from the role gets time end
            // + 3.
            var speed = distence / 2;

            var key = new RoleNaviPathKey()
            {
                position = endPoint,
                rotation = Quaternion.LookRotation(rawDir),
                time = prevtime + speed
            };

            // Always true after seeding. If the segment from the previous key has any vertical
            // part, the rotation is recomputed along it and cut to yaw only, keeping the role
            // level on slopes.
            if (navibehaviour.Keys.Count > 0)
            {
                var previousKey = navibehaviour.Keys[navibehaviour.Keys.Count - 1];
                var checkNewDirection = (key.position - previousKey.position).normalized;
                if (checkNewDirection.y != 0)
                {
                    key.rotation = Quaternion.LookRotation(checkNewDirection);
                    var ea = key.rotation.eulerAngles;
                    ea.x = 0;
                    ea.z = 0; //过滤之外的值
                    key.rotation = Quaternion.Euler(ea);
                }
            }

            navibehaviour.version += 1;
            navibehaviour.Keys.Add(key);

            // Playback moves to the new key's time.
            Player.Seek(key.time);
        }

        /// <summary>
        /// A right click counts only over the 3D view; the stop key works anywhere.
        /// </summary>
        bool CanStopPathEditor()
        {
            if (VisionMaskGraphic3D.pointerStay && UserInputUtility.RightClick)
            {
                return true;
            }
            return Input.GetKeyDown(stopEditPath);
        }

        void RecomputeStaticColliders()
        {
            this.hittestTargets = VisionRaycastHelper.ComputeAllStaticColliders();
            needToUpdateColliders = false;
        }


        /// <summary>
        /// Collects hits from every static target plus the ground and returns the nearest; returns
        /// false with a default hit when nothing intersects.
        /// </summary>
        bool Hittest(out RaycastHit info)
        {
            info = default;

            var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;

            List<RaycastHit> results = new List<RaycastHit>();

            if (hittestTargets != null && hittestTargets.Length > 0)
            {
                foreach (var p in hittestTargets)
                {
                    if (p.IntersectRay(ray, out RaycastHit hitInfo))
                    {
                        results.Add(hitInfo);
                    }

                }
            }
            // The ground is tested regardless, so a ray that misses all static targets can still
            // land on it.
            if (Editor.CameraModule.HitTestGround(ray, out RaycastHit groundHitInfo))
            {
                results.Add(groundHitInfo);
            }

            var found = results.Count > 0;

            if (found)
            {
                //那么判断distances*var值.
                if (results.Count > 1)
                {
                    results.Sort(sortHitInfoByDistence);
                    EvravelDebug.Tips("可以适当优化检测逻辑.");
                }

                info = results[0];
            }

            return found;

        }

        /// <summary>
        /// Ascending by distance, so index 0 is the nearest hit.
        /// </summary>
        int sortHitInfoByDistence(RaycastHit x, RaycastHit y)
        {
            return x.distance.CompareTo(y.distance);
        }

        bool CanRendererWork()
        {
            return ActivePath != null && IsEditPathEnable;
        }
    }
}
