/*
 * Builds a panel that slides up from the bottom of its parent and shows the current build board's
 * stages as a horizontal strip of thumbnails, with scrolling, insert and append controls.
 * BuildBoardEditorPanel creates a BuildBoardEditorUI in CreateElements and calls its Init, which
 * builds the masked list area, the two buttons and the scrollbar. Every frame BuildBoardEditorUI
 * reads the current controller and rebuilds its item list when the stage count or scroll target
 * changes, reusing items whose Stage matches. It then eases every item toward the scroll position.
 * Stage items call back into the parent's Select and Delete. The insert and add buttons open a
 * file browser and pass the chosen file to the build board editor.
 */
using TriLibCore.SFB;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using QualaDex.Serializable;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System;
using YamlDotNet.Core.Tokens;
using PeldaRel.Datas;
using PeldaRel;
using PeldaRel.MgrAlias;
using PeldaRel.FIleBrowser;
using static PeldaRel.FIleBrowser.FileBrowserUtility;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.BuildBoard.SpecialUI
{
    public class BuildBoardEditorPanel :UGUILayout
    {
        public Vector2 PrefabSize { get;  }

        internal BuildBoardEditorUI Component { get; private set; }

        /// <summary>
        /// Gap in pixels between the panel and its parent's left and right edges, and also the
        /// panel's resting y when shown.
        /// </summary>
        private int spacing = 5;

        public BuildBoardEditorPanel() :
            base("白板资源编辑栏")
        {
            PrefabSize = new Vector2(202, 118);

            // The background colour is looked up by key in the ColorProfile from the app settings.
            ColorProfile current = AM3D.program.App.Setting.Get<ColorProfile>();

            AddCustomOptions(new UGUILayoutOption[]{
                    UGUILayoutOptions.Background(current["主窗体背景色1"], "main_view_background"),
            });
        }

        protected override IEnumerator CreateElements()
        {
            //列表部分

            Component = base.CreateBlankInstance<BuildBoardEditorUI>();
            // Element is assigned before UpdateGUIOptions, and Init runs last, once the component
            // exists.
            this.Element = Component;
            UpdateGUIOptions();

            Component.Init();

            yield break;
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return base.AfterCheckUI();
            // Anchored to the bottom edge and stretched across it, inset by spacing on each side
            // and PANEL_HEIGHT tall; e.g. anchoredPosition becomes (0,-170)+(5,0) = (5,-170), so
            // the panel starts just below the bottom edge, where AnimatePanel's hidden destination
            // also lies.
            Rect.pivot = Rect.anchorMin = Vector2.zero;
            Rect.anchorMax = Vector2.right;
            Rect.offsetMin = Vector2.right * spacing;
            Rect.offsetMax = Vector2.left * (spacing) + Vector2.up * PANEL_HEIGHT;
            Rect.anchoredPosition = Vector2.up * -PANEL_HEIGHT + Rect.offsetMin;
            
        }
        public const int PANEL_HEIGHT = 170;

        public override void SetVisible(bool v)
        {
            // The slide runs as a coroutine through CoroutineProcessor, labelled by direction.
            CoroutineProcessor.Begin(AnimatePanel(v), (v ? "显示" : "淡出") + "白板面板");
        }

        /// <summary>
        /// The object is activated first so it stays visible while sliding out. Each frame y moves
        /// 22.5% of the remaining distance; from -170 to 5 the first step gives -170 + 0.225*175 =
        /// -130.625. Once within 1 pixel it snaps to the destination, and only a finished hide
        /// deactivates the object.
        /// </summary>
        private IEnumerator AnimatePanel(bool visible)
        {
            Rect.gameObject.SetActive(true);
            float destination = visible ? spacing : -PANEL_HEIGHT;
            float curr = Rect.anchoredPosition.y;

            // x is held at spacing, matching the horizontal inset set in AfterCheckUI.
            float xxx = spacing ;
            while (Mathf.Abs(curr - destination) > 1)
            {
                curr = Mathf.Lerp(curr, destination, 0.225f);
                Rect.anchoredPosition = new Vector2(xxx, curr);
                yield return new WaitForEndOfFrame();
            }
            Rect.anchoredPosition = new Vector2(xxx, destination);
            if (!visible)
            {
                Rect.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Loaded from the prefab path given in Alias, and the serialized fields are wired up in that
    /// prefab.
    /// </summary>
    [Alias(prefabName = "EditorUI/BuildBoard/StageUIPrefab")]
    internal class BuildBoardStageUI : Interactable
    {
        [SerializeField]
        private Text indexLabel;
        [SerializeField]
        private Text timeLabel;
        [SerializeField]
        private RawImage textureField;
        [SerializeField]
        private Graphic iConPrefab;
        [SerializeField]
        private Color normal = Color.white;
        [SerializeField]
        private Color Selected = Color.blue;
        [SerializeField]
        private Graphic[] ColorGraphics;

        [SerializeField]
        private Button deleteButton;

        /// <summary>
        /// parent is set by BuildBoardEditorUI when it creates the item, Stage is set in Renew, and
        /// IsSelected is set by the parent's Select.
        /// </summary>
        internal BuildBoardEditorUI parent;
        internal bool IsSelected;
        internal BoardStage Stage;

        protected override void Start()
        {
            onGraphicStateChanged.AddListener(updateGraphicState);
            deleteButton.onClick.AddListener(deleteButtonCLicked);
        }
        /// <summary>
        /// While no texture is shown, this retries the thumbnail from the stage every frame; once a
        /// texture exists, it keeps the placeholder icon hidden.
        /// </summary>
        void Update()
        {
            if (textureField.texture == null)
            {
                ReloadTextureFromStage();
            }
            else
            {
                if (iConPrefab.gameObject.activeInHierarchy)
                {
                    iConPrefab.gameObject.SetActive(false);
                }
            }
        }

        private void ReloadTextureFromStage()
        {
            // A null Media gives a null texture, which hides the texture field.
            textureField.texture = Stage.Media?.thumbnail;

            if(textureField.texture != null)
            {
                textureField.gameObject.SetActive(true);
                
            }
            else
            {
                textureField.gameObject.SetActive(false);
                
            }
            // The placeholder icon is shown whenever the texture field is not active in the
            // hierarchy.
            iConPrefab.gameObject.SetActive(!textureField.gameObject.activeInHierarchy);
        }

        protected override void onPointerDown()
        {
            base.onPointerDown();
            // The parent updates the selection on every item, not just this one.
            parent.Select(this);
        }

        private void updateGraphicState(GraphicState state)
        {
            // Items use the Selected colour unless they are both unselected and in the Normal
            // state, so hovered or pressed items also show it.
            var tobeSet = this.Selected;
            if (!IsSelected && state == GraphicState.Normal)
            {
                tobeSet = this.normal;
            }
            foreach (var item in ColorGraphics)
            {
                item.color = tobeSet;
            }
        }

        private void deleteButtonCLicked()
        {
            parent.Delete(Stage);
        }

        /// <summary>
        /// Clearing the texture first makes ReloadTextureFromStage and Update load the new stage's
        /// thumbnail. The label is 1-based, and with "0.#" a duration of 3 shows as "3" and 2.5 as
        /// "2.5".
        /// </summary>
        internal void Renew(BoardStage target, int index)
        {
            this.Stage = target;
            this.textureField.texture = null;
            this.indexLabel.text = (index+1).ToString();
            this.timeLabel.text = target.Duration.ToString("0.#") + "秒";
            this.name = target.Description;
            ReloadTextureFromStage();
        }

        internal void StateChanged()
        {
            // Re-applies the colour after IsSelected was changed from outside.
            this.updateGraphicState(GraphicState);
        }
    }

    internal class BuildBoardEditorUI : Interactable
    {
        public const int itemSpacing = 18;

        private RectTransform listPanel;

        /// <summary>
        /// lastCount starts at -1, so the first frame triggers a rebuild even for a null board,
        /// because -1 != 0.
        /// </summary>
        private bool isDirty = false;

        private int lastCount = -1;

        BuildBoardController Current;

        PeldaRel.Datas.BuildBoard board;

        /// <summary>
        /// 当前显示的场景的UI，由下至上
        /// </summary>
        List<BuildBoardStageUI> stageUis = new List<BuildBoardStageUI>();

        /// <summary>
        /// The eased x of the first item; it is compared against the scroll target to detect
        /// movement.
        /// </summary>
        float offsetx = 5;

        /// <summary>
        /// Stays -1 until the first item is created, then takes that item's rect width.
        /// </summary>
        float itemWidth = -1;

        private RectMask2D mask;
        private Button insertButton;
        private Button AddNewButton;
        private Scrollbar slider;
        private Image mainGraphic;
        /// <summary>
        /// Overflow width in pixels that the scrollbar spans, or 0 when all items fit.
        /// </summary>
        private float scrollable;
        private RectTransform insertButtonRect;
        /// <summary>
        /// Insert index computed from the cursor, kept for GetInsertIndex.
        /// </summary>
        private int hurryIndex;


        void Update()
        {
            // The view is updated before the insert button so the button uses this frame's offsetx
            // and stageUis.
            Program.SafeRun(TryingUpdateView, "安全运行的时候发生了错误");
            Program.SafeRun(updateInserButtonInfos, "安全运行的时候发生了错误");
        }

        public void SetDirty()
        {
            isDirty = true;
        }
        private static readonly List<ExtensionFilter> build_board_media_typies
            = new List<ExtensionFilter>() { boardMedias, imageFiles, mp4File, aviFile ,flvFile};
        private void updateInserButtonInfos()
        {
            // The insert button shows only when there is at least one item and the panel is not in
            // the Normal state. A non-empty list also means itemWidth has already been measured.
            var newActive = (stageUis != null && stageUis.Count > 0)
                && (GraphicState != GraphicState.Normal);
            if (newActive != insertButton.gameObject.activeInHierarchy)
            {
                insertButton.gameObject.SetActive(newActive);
            }

            if (newActive)
            {
                float offsetpos = VisionRectTransformTool.GetCursorOffset(listPanel).x - offsetx;

                //计算插入索引
                float lengthtotal = itemWidth + itemSpacing;
                // Example with itemWidth 200 and spacing 18 (step 218): a cursor at 150 gives
                // (150+100+18)/218 = 1.23, so index 1. The index switches at each item's centre,
                // so the left half inserts before an item and the right half inserts after it.
                int index = (int)((offsetpos + itemWidth * 0.5f + itemSpacing) / lengthtotal);
                if (index > stageUis.Count)
                {
                    index = stageUis.Count;
                }
                hurryIndex = index;
                //调整位置
                float xpos = index * lengthtotal + offsetx - itemSpacing * 0.5f;
                insertButtonRect.anchoredPosition = Vector2.right * xpos;
                // Moving the button to last sibling draws it above the items.
                insertButtonRect.SetAsLastSibling();
            }
        }

        private void TryingUpdateView()
        {
            Current = PeldaRelEditor.Editor?.BuildBoardEditor?.Current;
            if (Current == null)
            {
                return;
            }
            board = Current.Board;
            // While the items are still easing toward the scroll target, offsetx differs from it,
            // so this marks the list dirty every frame.
            if (offsetx != scrollable * slider.value)
            {
                SetDirty();
            }
            else
            if(board ==null && lastCount != 0)
            {
                SetDirty();
            }
            else if (board != null && board.Stages.Count != lastCount)
            {
                SetDirty();
            }

            if (isDirty)
            {
                isDirty = false;
                RenewStagesView();
            }

            // Runs every frame, even without a rebuild, so the easing continues.
            UpdateItemPositions(scrollable * slider.value);
        }

        private void RenewStagesView()
        {
            List<BuildBoardStageUI> rmList = new List<BuildBoardStageUI>();
            if (stageUis != null && stageUis.Count > 0)
            {
                rmList.AddRange(stageUis);
            }

            stageUis = new List<BuildBoardStageUI>();

            var target = board?.Stages;
            //目标
            if (target == null)
            {
                target = new List<BoardStage>();
            }
            for (int i = 0; i < target.Count; i++)
            {
                BoardStage item = target[i];
                BuildBoardStageUI finded = null;
                // Items are reused when their Stage matches. Removing a match from rmList means a
                // stage that appears twice gets a second, new item.
                finded = rmList.Where(u => object.Equals(u.Stage, item)).FirstOrDefault();

                if (finded != null)
                {
                    rmList.Remove(finded);
                }
                else
                {
                    //Create it.
                    var stage = finded = UIMgr.Load<BuildBoardStageUI>(listPanel);
                    stage.onGraphicStateChanged.AddListener((state) => { OnChildStateChanged(state, stage); });
                    stage.parent = this;
                    if (itemWidth < 0)
                    {
                        itemWidth = finded.Rect.rect.width;
                    }
                }
                try
                {
                    // If Renew throws, the exception is handled and the item is still added to the
                    // list.
                    finded.Renew(item, i);
                }
                catch (Exception ex)
                {
                    Program.HandleException(ex);
                }

                stageUis.Add(finded);
            }

            var width = listPanel.rect.width;
            var itemw = 200f;
            if (stageUis != null && stageUis.Count > 0)
            {
                itemw = stageUis[0].Rect.rect.width;
            }
            float withITemSpacing = itemw + itemSpacing;
            // Two extra item slots are reserved beyond the stages. With a width of 800, a step of
            // 218 and 3 stages, 5*218 = 1090 > 800, so the bar shows with size 800/1090 ≈ 0.73 and
            // scrollable 290. One stage needs 654, so the bar hides.
            var total = stageUis.Count + 2;
            var rquireWidth = (withITemSpacing * total);
            bool newActiveState = width < rquireWidth;
            slider.gameObject.SetActive(newActiveState);
            if (newActiveState)
            {
                slider.size = width / rquireWidth;
                scrollable = rquireWidth - width;
            }
            else
            {
                slider.size = 1;
                scrollable = 0;
            }

            // Recording the count stops TryingUpdateView from re-triggering the rebuild.
            lastCount = stageUis.Count;

            // Items left in rmList no longer match any stage, so they are destroyed.
            if (rmList.Count > 0)
            {
                foreach (BuildBoardStageUI item in rmList)
                {
                    Destroy(item.gameObject);
                }
            }
        }

        private void UpdateItemPositions(float offset)
        {
            // The target is 5 minus the scroll amount; with scrollable 290 and slider value 1,
            // that is -285. offsetx then eases 22.5% per frame and snaps once within 1 pixel.
            offset = 5 - offset;
            var lerp = Mathf.Lerp(offsetx, offset, 0.225f);
            if (Mathf.Abs(lerp - offset) < 1)
            {
                offsetx = lerp = offset;
            }
            offsetx = lerp;
            var pos = Vector2.right * lerp;
            foreach (var item in stageUis)
            {
                item.Rect.anchoredPosition = pos;
                // Each item advances the position by its own width plus spacing, so the add button
                // ends up right after the last item.
                pos += Vector2.right * (item.Rect.rect.width + itemSpacing);
            }

            (AddNewButton.transform as RectTransform).anchoredPosition = pos;
        }

        private void OnChildStateChanged(GraphicState state, BuildBoardStageUI finded)
        {
        }

        internal void Init()
        {
            //列表面板
            var rectObject = new GameObject("列表", typeof(RectTransform));
            rectObject.transform.SetParent(this.transform);
            listPanel = rectObject.transform as RectTransform;
            RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(listPanel);
            listPanel.pivot = Vector2.zero;
            listPanel.anchorMin = Vector2.zero;
            listPanel.anchorMax = Vector2.one;
            // The list fills the panel with a 26-pixel inset on each side, and RectMask2D clips
            // items scrolled outside it.
            listPanel.offsetMin = Vector2.right * 26;
            listPanel.offsetMax = Vector2.left * 26;
            mask = listPanel.gameObject.AddComponent<RectMask2D>();

            //插入按钮
            var insertButtonPrefab = ResMgr.Load<Button>("EditorUI/BuildBoard/InsertButton");
            // Both buttons are children of listPanel, so they are clipped along with the items.
            insertButton = GameObject.Instantiate(insertButtonPrefab, listPanel);
            insertButton.onClick.AddListener(inertAnNewItem);
            insertButtonRect = insertButton.transform as RectTransform;
            //添加按钮
            var addnewPrefab = ResMgr.Load<Button>("EditorUI/BuildBoard/AddStageButton");
            AddNewButton = GameObject.Instantiate(addnewPrefab, listPanel);
            AddNewButton.onClick.AddListener(addAnNewButtonClicked);

            //滚动条
            slider = GameObject.Instantiate(ResMgr.Load<Scrollbar>("GlobalUI/ScrollbarX"), Rect);
            var scrollTransform = slider.transform as RectTransform;
            scrollTransform.anchorMin = Vector2.zero;
            scrollTransform.anchorMax = Vector2.right;
            scrollTransform.offsetMin = Vector2.right * 60 + Vector2.up * 8;
            scrollTransform.offsetMax = Vector2.left * 60 + Vector2.up * 18;

            mainGraphic = this.gameObject.RawComponent<Image>();
            // The panel's Image is made fully transparent.
            mainGraphic.color = new Color(1, 1, 1, 0);
        }

        private void addAnNewButtonClicked()
        {
            OpenAddMediasToBuildBoard(openAndAddMedia);
        }

        /// <summary>
        /// This is static, so other code can open the same media filters with its own callback.
        /// </summary>
        public static void OpenAddMediasToBuildBoard(OnFileBrowserConfirmFile callback)
        {
            FileBrowserUtil.Open(callback, "白板媒体文件", "选择媒体文件",
                build_board_media_typies.ToArray());
        }

        private void openAndInsertMedia(string filename)
        {
            // GetInsertIndex is read when the file is confirmed, so it returns the hurryIndex last
            // computed by that time, not the one from the click.
            Program.SafeRun(PeldaRelEditor.Editor.BuildBoardEditor.InsertMediaFileToCurrentWithIndex,
                filename, GetInsertIndex(), "安全运行的时候发生了错误");
        }
        private void openAndAddMedia(string filename)
        {
            Program.SafeRun(PeldaRelEditor.Editor.BuildBoardEditor.InsertMediaFileToCurrent,
                filename, "安全运行的时候发生了错误");
        }

        private void inertAnNewItem()
        {
            FileBrowserUtil.Open(openAndInsertMedia,
                "白板媒体文件", "选择媒体文件",
                build_board_media_typies.ToArray());
        }

        internal int GetInsertIndex()
        {
            return hurryIndex;
        }

        internal void Select(BuildBoardStageUI selected)
        {
            // Every item's flag and colour are refreshed. If selected is not in the list, all
            // items end up unselected. Only the chosen item seeks the player to its stage time and
            // shows its properties.
            foreach (var item in stageUis)
            {
                item.IsSelected = selected == item;
                item.StateChanged();

                EvravelDebug.Tips("显示属性面板");
                if (item.IsSelected)
                {
                    var stage = item.Stage;
                    Player.Seek(board.GetTimeByStage(stage));
                    PeldaRelEditor.Editor.BuildBoardEditor.DrawProperties(stage);

                }
            }
        }

        internal void Delete(BoardStage stage)
        {
            // The strip picks up the changed stage count on the next frame through
            // TryingUpdateView.
            PeldaRelEditor.Editor.BuildBoardEditor.Delete(stage);
        }
    }
}
