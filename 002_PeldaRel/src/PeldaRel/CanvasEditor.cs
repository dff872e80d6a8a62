/*
 * Edits 2D graphics on the active canvas. It offers text and image assets and creates them on
 * import, and it turns pointer hover and clicks into highlight and selection by raycasting every
 * graphic under the canvas. Deletion goes through the undo history as a reversible hide
 * (deactivate, flag, detach), and the GameObject is only destroyed when the record is purged while
 * the flag is still set. Dragging a selected graphic works from a snapshot: BeginEdit captures the
 * target with its starting position and size, and MakeMove, MakeResize and MakeRotate compute from
 * that and write results through the target's named Vector2 properties. Selection changes are
 * pushed into the canvas module's selection box.
 */
using CalraRio.Unity;
using Evravel.AnimizRest;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using PeldaRel.AssetLoaders;
using PeldaRel.Datas;
using PeldaRel.FIleBrowser;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
using static PeldaRel.UI.GlobalCanvas;

namespace PeldaRel
{
    class CanvasEditor : ConstructionEditor
    {
        /// <summary>
        /// Asset ID shared by the text entry in GetAssets and the matching case in
        /// ImportAssetWithAssetID; both must keep the same value for text imports to be routed.
        /// </summary>
        public const string CanvasText = "CanvasText";

        public readonly CalraRio.Unity.UndoSystem History;
        /// <summary>
        /// Built on History and subscribed in the constructor, so every selection change runs
        /// SelectionChanged and updates the selection box.
        /// </summary>
        public readonly Selection Selection;
        /// <summary>
        /// Divisor that converts pointer pixels into canvas units in MakeMove and MakeResize; a
        /// value of 2 halves every drag, and MakeMove replaces 0 with 1.
        /// </summary>
        public float UiScale { private get; set; } = 1;
        /// <summary>
        /// Bottom panel size, read by the base constructor into the editor layout.
        /// </summary>
        protected override int B => 400;

        /// <summary>
        /// Looked up through the global editor on every access rather than cached, so it follows
        /// whichever canvas the canvas module currently has active.
        /// </summary>
        public ICanvasLayer ActiveCanvas
        {
            get
            {
                return PeldaRelEditor.Editor.CanvasModule.CanvasEditor.ActiveCanvas;
            }
        }

        public CanvasEditor() : base()
        {
            History = new UndoSystem();

            Selection = new Selection(History);
            Selection.onSelectionChanged += SelectionChanged;
        }
        /// <summary>
        /// The current active selection takes precedence: when one exists it is deleted and the
        /// argument is ignored; the argument is used only when nothing is selected, and an error is
        /// logged if both are null.
        /// </summary>
        public void TryDeleteCanvasItem(ISelectableObject selectableObject)
        {
            if (Selection.activeObject != null)
            {
                Selection.activeObject.DoDelete();
                return;
            }

            if (selectableObject != null)
            {
                selectableObject.DoDelete();
                return;
                
            }
            EvravelDebug.LogError("未找到要删除的对象，删除失败");
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="target"></param>
        public void Delete(VisionGraphicBehaviour target)
        {
            if (target == null)
            {
                EvravelDebug.LogError("要删除的目标对象为空，已阻止删除操作");
                return;
            }

            if (target.locked)
            {
                PeldaRel.UI.GlobalCanvas.Message($"{target.name}已经锁定, 无法删除", MessageType.Log);
                return;
            }

            // Deletion is stored as a visibility change, with new state false (hidden) and old
            // state true (visible), which RedoDisable and RedoEnable apply through SetObjectState.
            const bool OldState = true;
            const bool NewState = false;
            // The record is registered with RedoDisable, RedoEnable and PurgeDelete as callbacks,
            // and Redo is called at once, so the graphic disappears immediately but stays
            // recoverable until purged.
            History.CreateRecord(target, NewState, OldState, 
                @record => RedoDisable(@record),
                @record => RedoEnable(@record),
                @record => PurgeDelete(@record), null).Redo();
        }

        /// <summary>
        /// 撤销操作时, 启用对象
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private bool RedoEnable(Record @record)
        {
            return SetObjectState(record, (bool)record.OldState);
        }

        /// <summary>
        /// 操作时, 禁用对象
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private bool RedoDisable(Record @record)
        {
            return SetObjectState(record, (bool)@record.NewState);
        }
        /// <summary>
        /// 清理时最终删除未加入撤销队列的对象.
        /// </summary>
        /// <param name="record">被清理的纪录.</param>
        private void PurgeDelete(Record @record)
        {
            EnsureDelete(record);
        }

        /// <summary>
        /// 设置对象状态
        /// </summary>
        /// <param name="record"></param>
        /// <param name="isAlive">state</param>
        /// <returns></returns>
        private bool SetObjectState(Record @record, bool isAlive)
        {
            // Serves both directions. Hiding deactivates the GameObject, sets MarkAsDestroyed,
            // clears the selection box, opens the quick panel for the target, detaches it from the
            // active canvas and clears Selection; showing reattaches it. Canvas errors are logged
            // rather than thrown, Touch always runs, and the result is always true.
            var target = @record.Target as VisionGraphicBehaviour;
            EvravelDebug.Log($"{target.name} => {isAlive}");
            target.gameObject.SetActive(isAlive);
            // This flag is what EnsureDelete checks, so a graphic restored by undo has it cleared
            // and survives a purge.
            target.MarkAsDestroyed = !isAlive;
            try
            {

                if (isAlive == false)
                {
                    PeldaRelEditor.Editor.CanvasModule.CanvasEditor.SetSelectedBox(null);

                    PeldaRelEditor.Editor.PropertiesDrawer.QuickPanel(target);

                    ActiveCanvas.RemoveChild(target);
                    Selection.Select(null);
                }
                else
                {
                    ActiveCanvas.AddChild(target);
                }
            } catch (Exception e)
            {
                EvravelDebug.LogError(e);
            }
            

            PeldaRelEditor.Editor.Touch();
            return true;
        }

        /// <summary>
        /// 校验删除
        /// </summary>
        /// <param name="record"></param>
        private void EnsureDelete(Record @record)
        {
            // Destroys the GameObject only when the graphic is still flagged as deleted; for
            // example, delete then undo leaves MarkAsDestroyed false, so a purge keeps the object.
            // Touch runs either way.
            if (@record.Target is VisionGraphicBehaviour)
            {
                var target = @record.Target as VisionGraphicBehaviour;
                if (target.MarkAsDestroyed)
                {
                    UnityEngine.Object.Destroy(target.gameObject);
                }
            }
            PeldaRelEditor.Editor.Touch();
        }

        public mResources GetAssetType(string name)
        {
            // The cast holds because this class's GetAssets returns an array; each call builds new
            // instances, so a match is a fresh object, not one of those held in cloudResource. The
            // first entry whose Name equals the argument wins; otherwise a warning is logged and
            // null returned.
            var assets = GetAssets() as mResources[];
            var assetsLength = assets.Length;
            for (int i = 0; i < assetsLength; i++)
            {
                if (assets[i].Name == name) return assets[i];
            }
            EvravelDebug.LogWarning($"没有获取到名为“{name}”的资源类型");
            return null;
        }

        protected override IEnumerable<mResources> GetAssets()
        {
            // The two AssetID values here are exactly the two cases ImportAssetWithAssetID
            // accepts.
            return new mResources[] {
                new AmzAssset{
                                Name = "文本", 
                                AssetID = CanvasText,
                                Icon = "text",
                                AssetTypeCode = "5l7819j2x2",
                                BestFitScale = true,
                                AllowSearch = false,
                                AllowImport = false
                },
                new AmzAssset{
                    Name = "图像",
                    Icon = "image",
                    AssetID = "image", 
                    type = EvravelAssetType.ICON,
                    BestFitScale = true,
                },
            };
        }

        public override IProperty[] GetProperties()
        {
            // Casting to UnityEngine.Object makes the null test use Unity's equality, so a
            // destroyed canvas also falls through to the two lighting properties.
            if ((ActiveCanvas as UnityEngine.Object) != null)
            {
                return ActiveCanvas.GetProperties();
            }
            return new IProperty[] {
                    PeldaRelEditor.Editor.LightingModule.GI,
                    PeldaRelEditor.Editor.LightingModule.AL,
            };
        }


        public void ReTouchProperties()
        {
            // Re-registers this editor as the panel's provider before refreshing, so the panel
            // shows GetProperties for the current canvas.
            PeldaRelEditor.Editor.PropertiesDrawer.Provider = this;
            PeldaRelEditor.Editor.PropertiesDrawer.RefreshPanel();
        }

        internal override void OnActiveEditor()
        {
            // Selection is cleared and the history purged before the base call publishes the asset
            // list, so no selection or undo record carries over from a previous session.
            Selection.Select(null);
            History.Purge();
            EvravelDebug.LogError("进入了OnActiveEditor");
            base.OnActiveEditor();
            

            PeldaRelEditor.Editor.NavigationBar.ShowCanvasEditorTip();
        }

        internal override void OnDeactiveEditor()

        {
            // Same reset as on activation; leaving canvas editing in the canvas module comes last,
            // after the tip is hidden.
            Selection.Select(null);
            History.Purge();
            base.OnDeactiveEditor();
            EvravelDebug.LogError("进入了OnDeactiveEditor");

            PeldaRelEditor.Editor.NavigationBar.HideCanvasEditorTip();
            PeldaRelEditor.Editor.CanvasModule.DeactiveCanvasEditor();
        }

        public override void ImportAsset(AnimizAssetInfo asset, string preservefile, bool hittest = false)
        {
            // Takes the resource panel's current entry as the ID; unlike the base version, no
            // loader tip is logged.
            var id = PeldaRelEditor.Editor.UI.ResourcePanel.CurrentResources.AssetID;

            ImportAssetWithAssetID(asset, id, preservefile, hittest);
        }


        public override void ImportAssetWithAssetID(AnimizAssetInfo asset, string cid, string preservefile, bool hittest = false)
        {
            // Only the two IDs from GetAssets are accepted; this override does not consult the
            // inherited loaders dictionary or the scene root's custom loaders.
            switch (cid)
            {
                case "image":
                    {
                        CanvasEditorProperty.CreateImage(ActiveCanvas, asset, preservefile, hittest);
                    }
                    break;
                case CanvasText:
                    {
                        CanvasEditorProperty.CreateText(ActiveCanvas, asset, preservefile, hittest);

                    }
                    break;
                default:
                    {
                        EvravelDebug.LogError($"{cid} not a known type.");
                    }
                    break;
            }
        }

        /// <summary>
        /// 当鼠标放置在视图上时触发
        /// </summary>
        public void OnEnterSceneView()
        {
            var loaction = PeldaRelEditor.Editor.CameraModule.ViewPortPointerLocation();

            // GetComponentsInChildren skips inactive objects by default, so graphics hidden by
            // Delete cannot be hit or highlighted.
            VisionGraphicBehaviour[] behaviours = ActiveCanvas.GetComponentsInChildren<VisionGraphicBehaviour>();
            var camera = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            List<VisionGraphicBehaviour> result = new List<VisionGraphicBehaviour>(behaviours);
            // Only items under the pointer are kept, in sibling order (top-most first), so
            // highlighting follows the hierarchy.
            result.RemoveAll(item => !item.Raycast(loaction, camera));
            result.Sort(SortItByHierarchyIndex);
            HightlightedObjects(result.ToArray());

        }
        /// <summary>
        /// 当点击到视图上时触发
        /// </summary>
        public override void OnClickSceneView()
        {
            var loaction = PeldaRelEditor.Editor.CameraModule.ViewPortPointerLocation();

            VisionGraphicBehaviour[] behaviours = ActiveCanvas.GetComponentsInChildren<VisionGraphicBehaviour>();
            var camera = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            List<VisionGraphicBehaviour> result = new List<VisionGraphicBehaviour>(behaviours);
            result.RemoveAll(g => !g.Raycast(loaction, camera));
            // Holds the chosen item, not a length: the highest sibling index among the hits (the
            // item drawn on top), or null to clear the selection when nothing is hit.
            VisionGraphicBehaviour length = null;
            if(result != null && result.Count > 0)
            {
                result.Sort(SortItByHierarchyIndex);
                length = result[0];
            }
            
            // A single variable fills the params array, so a miss passes a one-element array
            // holding null rather than an empty array.
            SelectObjects(length);
        }
        /// <summary>
        /// 操作类设置的选择内容发生变化时触发
        /// </summary>
        public void SelectionChanged()
        {
            // Wired to Selection.onSelectionChanged in the constructor.
            SelectionChanged(Selection.activeObjects);
        }

        /// <summary>
        /// 操作类设置的选择内容发生变化时触发
        /// </summary>
        private void SelectionChanged(IEnumerable<ISelectableObject> objects)
        {
            List<VisionGraphicBehaviour> selectGraphics = new List<VisionGraphicBehaviour>();
            try
            {
                // Only VisionGraphicBehaviour entries are kept; if objects is null, Where throws,
                // the error is logged and an empty array reaches SetSelectedBox.
                selectGraphics.AddRange(
                    objects.Where(sel => sel is VisionGraphicBehaviour)
                        .Select(sel => sel as VisionGraphicBehaviour)
                );
            } catch
            {
                EvravelDebug.LogError("选中的内容转换成behaviours发生了错误");
            }

            VisionGraphicBehaviour[] selects = selectGraphics.ToArray();

            Program.SafeRun(PeldaRelEditor.Editor.CanvasModule.CanvasEditor.SetSelectedBox,
                selects, "更新选中后对象的行为发生了错误.");
        }
        /// <summary>
        /// 高亮显示对象.
        /// </summary>
        /// <param name="behaviours"></param>
        private void HightlightedObjects(VisionGraphicBehaviour[] behaviours)
        {
            PeldaRelEditor.Editor.CanvasModule.CanvasEditor.SetHightlightedBox(behaviours);
        }
        /// <summary>
        /// 选中对象
        /// </summary>
        /// <param name="behaviours"></param>
        private void SelectObjects(params VisionGraphicBehaviour[] behaviours)
        {
            Selection.Select(behaviours);
        }
        private int SortItByHierarchyIndex(VisionGraphicBehaviour x, VisionGraphicBehaviour y)
        {
            // Sorts by descending sibling index: for indices 2 and 5 it returns 5.CompareTo(2) =
            // 1, so the item at index 5 comes first. Indices are local to each item's parent, so
            // items under different parents are ordered by local index only.
            return y.transform.GetSiblingIndex().CompareTo(x.transform.GetSiblingIndex());
        }

        /// <summary>
        /// Drag snapshot filled by BeginEdit; MakeMove, MakeResize and MakeRotate read it, so
        /// BeginEdit must run at the start of each drag.
        /// </summary>
        VisionGraphicBehaviour target;
        Vector2 beginPosition, beginSizeDelta;
        /// <summary>
        /// Angle already applied during the current drag, so MakeRotate can apply only the change.
        /// </summary>
        float rotated;

        public void BeginEdit()
        {
            // Requires the active selection to be a VisionGraphicBehaviour; otherwise target is
            // null and the following reads throw.
            target = Selection.activeObject as VisionGraphicBehaviour;
            beginPosition = target.Rect.anchoredPosition;
            beginSizeDelta = target.Rect.sizeDelta;
            rotated = 0;
        }

        public void EndEdit()
        {
           
        }

        public void MakeRotate(Vector2 axis_a, Vector2 axis_b)
        {
            // SignedAngle gives the total angle in degrees from the start axis to the current one;
            // subtracting the last applied value makes it an increment, so calls at 30 and then 45
            // rotate by 30 and then by 15.
            float dad = Vector2.SignedAngle(axis_a, axis_b);
            ZalnefenDataHelp.RotateBy(target.Rect, dad - rotated);
            rotated = dad;
        }

        public void MakeResize(Vector2 center, UnityEngine.EventSystems.PointerEventData data, CanvasSelectionBox.EdgeType anchor)
        {
            RectTransform transform = target.Rect;
            // Total drag since the press, not per-frame motion, so each call recomputes from
            // beginPosition and beginSizeDelta instead of accumulating.
            Vector2 currentTrail = data.position - data.pressPosition;

            // Handles are numbered 0 to 8 row by row: columns 0, 1, 2 give -0.5, 0, 0.5 in X and
            // rows 0, 1, 2 give 0.5, 0, -0.5 in Y, so anchor 5 yields (0.5, 0).
            var relapsFactorX = ((int)anchor % 3 - 1) / 2.0f; // 1 0 -1   012 345 678
            var relapsFactorY = -((int)anchor / 3 - 1) / 2.0f; // 1 0 -1

            Vector2 relaps = new Vector2(relapsFactorX, relapsFactorY);
            Vector2 dragMask = Vector2.one * 0.5f;

            // 旋转方向
            float angle = transform.localEulerAngles.z;


            float r = Mathf.Deg2Rad;
            float delta = angle * r;
            float vDelta = (angle + 90) * r;
            // Unit vectors along the graphic's rotated local X and Y axes, derived from its Z
            // rotation.
            Vector2 hVector = new Vector2(Mathf.Cos(delta), Mathf.Sin(delta));
            Vector2 vVector = new Vector2(Mathf.Cos(vDelta), Mathf.Sin(vDelta));

            var matrix = new ZalnefenDataHelp.__Matrix2D(-delta);

            // The factor variables are reused to hold the drag projected onto those axes, which
            // turns currentTrail into a drag in the graphic's own frame.
            relapsFactorY = Vector2.Dot(vVector, currentTrail);
            relapsFactorX = Vector2.Dot(hVector, currentTrail);

            currentTrail = new Vector2(relapsFactorX, relapsFactorY);




            // relap is -1, 0 or 1 per axis and decides whether the size grows or shrinks; mask is
            // 0 or 0.5 and moves the position by half the drag, only on resized axes. With anchor
            // 5, no rotation and a 40 px drag to the right: move is (20, 0) and scale is (40, 0),
            // so width grows by 40 and the position shifts by 20, each divided by UiScale.
            Vector2 relap = relaps * 2;
            Vector2 mask = new Vector2(Mathf.Abs(relaps.x), Mathf.Abs(relaps.y));

            Vector2 localMove = currentTrail * mask;
            Vector2 move = hVector * localMove.x + vVector * localMove.y;
            Vector2 scale = currentTrail * relap;
            // MakeMove runs before the size is written, and its guard replaces a zero UiScale with
            // 1 before the division below.
            this.MakeMove(move);

            transform.sizeDelta = beginSizeDelta + scale / UiScale;

            // Each axis is clamped separately to target.Min..Max, and the final size is then
            // written to the 尺寸 property so the panel shows it.
            if (transform.sizeDelta.x < target.Min)
            {
                transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, target.Min);
            } else if(transform.sizeDelta.x > target.Max)
            {
                transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, target.Max);
            }

            if (transform.sizeDelta.y < target.Min)
            {
                transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical , target.Min);
            }
            else if (transform.sizeDelta.y > target.Max)
            {
                transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, target.Max);
            }

            SetTargetProperty("尺寸", transform.sizeDelta);
        }

        public void MakeMove(Vector2 changed)
        {
            if (UiScale == 0) UiScale = 1;
            // Position is set through the 位置 property rather than the transform; with UiScale 2
            // and a change of (100, 0) it becomes beginPosition + (50, 0).
            SetTargetProperty("位置", beginPosition + changed / UiScale);
        }


        private void SetTargetProperty(string propertyName, Vector2 value)
        {
            // Finds the first Vector2 property with the given name, sets it and refreshes the
            // panel; if no property matches, nothing happens.
            int length = target.Properties.Length;

            for (int i = 0; i < length; i++)
            {
                if (target.Properties[i].PropertyType == "Property_Vector2")
                {
                    var property = target.Properties[i] as Property_Vector2;

                    if (property.PropertyName == propertyName)
                    {
                        property.Value = value;
                        PeldaRelEditor.Editor.PropertiesDrawer.RefreshPanel();
                        break;
                    }
                }
            }
        }

        internal bool isGraphicSelected(VisionGraphicBehaviour behaviour)
        {
            // True only when the same graphic appears among Selection.activeObjects; a null list
            // counts as not selected.
            if (Selection.activeObjects != null)
            {
                var tgs = Selection.activeObjects;
                var length = tgs.Length;
                for (int i = 0; i < length; i++)
                {
                    if (behaviour == tgs[i]) return true;
                }
            }
            return false;
        }

        internal void ImportImageToCurrentScene()
        {
            // The file browser calls importImage with the chosen path.
            FileBrowserUtil.OpenImageFile(importImage);
        }

        //某图片被打开.
        private void importImage(string file)
        {
            // An empty or missing path is treated as a cancel, and a path without an extension is
            // rejected; any other existing file becomes an image on the active canvas, with no
            // asset info and the path as its preserved file.
            if (string.IsNullOrWhiteSpace(file) == false && File.Exists(file))
            {
                string extension = Path.GetExtension(file);
                if(String.IsNullOrEmpty(extension))
                {
                    GlobalCanvas.Message("不支持的文件类型", MessageType.Log); return; 
                }
                string fileName = Path.GetFileNameWithoutExtension(file);
                CanvasEditorProperty.CreateImage(ActiveCanvas, null, file);
                return;

            }
            GlobalCanvas.Message("用户取消", MessageType.Log);
        }
    }
}
