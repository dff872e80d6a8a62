/*
 * Builds the subtitle dubbing panel as four stacked rows. The title row holds return and close
 * buttons. The tab row holds supplier toggles. The content row holds a tip, the remaining-points
 * display, category toggles, a character list, pace and volume sliders and an auto-adjust toggle.
 * The operation row holds the audition and compose buttons. The constructor loads the colour
 * profile, builds every widget and then registers the panel with the TTS controller, which updates
 * it through the internal Set/Clear/Add methods. Most widget callbacks go straight to the
 * controller. Audition and compose first push the current subtitle text to it.
 */
using System.Collections;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.TTS;
using Button = UnityGUIFramework.Essential.Button;
using Font = UnityEngine.Font;
using Image = UnityGUIFramework.Essential.Image;
using Label = UnityGUIFramework.Essential.Label;

namespace PeldaRel.UI
{
    /// <summary>
    /// Layout-side half of the panel; its Unity element is a SubtitleDubbingPanelUI created later
    /// in checkMe.
    /// </summary>
    class SubtitleDubbingPanel : UGUILayout
    {
        SubtitleDubbingPanelUI subtitleDubbingPanelUI;

        UGUILayout titleBar;
        UGUILayout tabBar;
        UGUILayout contentBar;
        UGUILayout operationBar;

        Button returnButton;
        Button closeButton;
        Label titleText;
        TextBoxToggle supplierToggleGroup;
        ToggleData aliCloud;
        ToggleData biaoBei;
        ToggleData microsoft;
        UGUILayout tipBar;
        Image tipImage;
        Label tipText;
        UGUILayout remainderBar;
        PeldaRel.UI.TTS.TipsLabel remainderText;
        TextButton buyButton;
        TextButtonToggle dubbingCategoryToggleGroup;
        PeldaRel.UI.TTS.ListView dubbingCharacterScrollView;
        UGUILayout dubbingMixer;
        TextSlider intonation;
        TextSlider pace;
        TextSlider volume;
        AutoAdjustDurationToggle autoAdjustDuration;

        DubbingOperationButton audition;
        DubbingOperationButton compose;

        public SubtitleDubbingPanel(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            // Must run before InitializeComponents, because the tab and content rows index this
            // profile by key when they are built.
            colors = AM3D.program.App.Setting.Get<ColorProfile>("TTS配色");

            InitializeComponents();

            // Registration comes last, so the controller only sees a fully built panel; the
            // TTSController getter must already resolve here, as the init methods bind its
            // handlers.
            TTSController.SubtitleDubbingPanel = this;
        }

        /// <summary>
        /// Resolved through the global canvas on every access rather than cached, so it follows
        /// whatever TTS panel the canvas currently holds.
        /// </summary>
        public TTSController TTSController => GlobalCanvas.Singleton.TTSPanel.TTSController;

        /// <summary>
        /// False while compose is null or its Element converts to false, i.e. until checkMe and the
        /// element setup have produced the compose button's element.
        /// </summary>
        public bool IsInstantiated => compose?.Element;

        /// <summary> 字幕数据源 </summary>
        internal Subtitle DubbingSubtitle { get; set; }
        /// <summary> 是否缩放以使时间轴和音频长度一致 </summary>
        internal bool IsAutoAdjustDuration => autoAdjustDuration.IsOn;

        #region 初始化 UI

        ColorProfile colors;

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitializeComponents()
        {
            // The second Height arguments stack down the panel: content starts at 87 and is 511
            // high, and 87 + 511 + 15 = 613 is where the operation row starts, so changing one
            // row's height means moving the rows below it.
            titleBar = new UGUILayout("Title Bar", UGUILayoutOptions.Height(14, 0, 0, 0));
            tabBar = new UGUILayout("Tab Bar", UGUILayoutOptions.Height(36, 36, 0, 0));
            contentBar = new UGUILayout("Content Bar", UGUILayoutOptions.Height(511, 87, 0, 0), UGUILayoutOptions.AutoLayoutVertical(15));
            operationBar = new UGUILayout("Operation Bar", UGUILayoutOptions.Height(32, 613, 0, 0));

            // The rows are attached empty and filled afterwards; the Initialize* methods add
            // children to these same row instances.
            AddElements(titleBar, tabBar, contentBar, operationBar);

            InitializeTitleBar();
            InitializeTabBar();
            InitializeContentBar();
            InitializeOperationBar();
        }

        /// <summary>
        /// 初始化 TitleBar
        /// </summary>
        private void InitializeTitleBar()
        {
            Sprite returnSprite = ResMgr.Load<Sprite>("Subtitle_Return");
            // Icon-only button with a transparent background; only the foreground tint changes on
            // hover.
            returnButton = new Button("", returnSprite, Return, Vector2.zero, false, UGUILayoutOptions.Size(7, 14, TextAnchor.MiddleLeft, -8));
            returnButton.Transition = ButtonColorBlock.Transparent;
            returnButton.Foreground = new ButtonColorBlock
            {
                Normal = Color.white,
                Hovered = new Color(0.015686275f, 0.5882353f, 1, 1),
                Actived = Color.white
            };

            titleText = new Label("字幕配音", 15, FontStyle.Normal, 1f, false, TextAnchor.MiddleLeft, HorizontalWrapMode.Overflow, VerticalWrapMode.Overflow, null, false, true, UGUILayoutOptions.Size(60, 13, TextAnchor.MiddleLeft, 12));

            Sprite closeSprite = ResMgr.Load<Sprite>("CloseWindow");
            closeButton = new Button("", closeSprite, Close, Vector2.zero, false, UGUILayoutOptions.Size(12, 12, TextAnchor.MiddleRight, 6));
            closeButton.Transition = ButtonColorBlock.Transparent;
            closeButton.Foreground = new ButtonColorBlock
            {
                Normal = Color.white,
                Hovered = Color.red,
                Actived = Color.white
            };

            titleBar.AddElements(returnButton, titleText, closeButton);
        }

        /// <summary>
        /// 初始化 TabBar
        /// </summary>
        private void InitializeTabBar()
        {
            aliCloud = new ToggleData("阿里云");
            biaoBei = new ToggleData("标贝");
            microsoft = new ToggleData("微软");
            // Picking a tab is handled by the controller; the three initial entries can later be
            // replaced as a whole through SetDubbingSupplierToggleGroup.
            supplierToggleGroup = new TextBoxToggle("Tab Toggle Group", new ToggleData[] { aliCloud, biaoBei, microsoft }, new Vector2(340, 36), colors["深框背景色"], colors["灰色按钮色"], TTSController.OnSelectSupplier);

            tabBar.AddElements(supplierToggleGroup);
        }

        /// <summary>
        /// 初始化 ContentBar
        /// </summary>
        private void InitializeContentBar()
        {
            tipBar = new UGUILayout("Tip Bar", UGUILayoutOptions.Size(340, 14, TextAnchor.UpperLeft), UGUILayoutOptions.AutoLayoutElement());
            tipImage = new Image("Subtitle_Tip", "Tip Image", UGUILayoutOptions.Size(13, 13, TextAnchor.MiddleLeft, 5));
            tipText = new Label("改变角色/音量/语速后均需要重新合成并扣除彩点", 14, FontStyle.Normal, 1f, false, TextAnchor.MiddleLeft, HorizontalWrapMode.Overflow, VerticalWrapMode.Overflow, null, false, true, UGUILayoutOptions.Size(284, 14, TextAnchor.MiddleLeft, 23));
            tipBar.AddElements(tipImage, tipText);

            remainderBar = new UGUILayout("Remainder Bar", UGUILayoutOptions.Size(340, 36, TextAnchor.UpperLeft), UGUILayoutOptions.Background(colors["填充色"], "main_view_background"), UGUILayoutOptions.AutoLayoutElement());
            // Starts at 0 and 0 until the controller calls SetRemainderText.
            remainderText = new TipsLabel("剩余彩点：", 0, 0, new Vector2(200, 36), colors["文本图标"], 10, TipsType.label_value_value);
            buyButton = new TextButton("购买彩点", new Color[] { colors["购买背景色"], colors["购买背景色"] }, colors["购买文本色"], TTSController.OnBuy);
            // Size and right anchoring are applied after construction through AddGUI rather than
            // passed to the constructor.
            buyButton.AddGUI(UGUILayoutOptions.Size(62, 26, TextAnchor.MiddleRight, -5));
            remainderBar.AddElements(remainderText, buyButton);

            // These seven names are only the initial set; SetDubbingCategoryToggleGroup replaces
            // them. The 57 height equals two 26-high rows plus one 5 gap (26 + 5 + 26).
            dubbingCategoryToggleGroup = new TextButtonToggle("Dubbing Categories Toggle Group", new string[] { "通用", "童声", "客服", "英文", "方言", "文学", "直播" }, new Vector2(340, 57), new Vector2(46, 26), TTSController.OnSelectType, spacing: 5);
            dubbingCategoryToggleGroup.AddDoloyoutFun(OnDoLayout);

            // Items are 165 wide in a 340-wide view, so two fit across with 10 to spare. The list
            // starts empty and is filled item by item by the controller. Clicks go to the
            // controller's item handler.
            dubbingCharacterScrollView = new PeldaRel.UI.TTS.ListView("Dubbing Characters Scroll View", new Vector2(340, 230), new Vector2(165, 50));
            dubbingCharacterScrollView.OnClickItem = TTSController.OnSelectItem;

            dubbingMixer = new UGUILayout("Dubbing Mixer", UGUILayoutOptions.Size(328, 78, TextAnchor.UpperLeft), UGUILayoutOptions.AutoLayoutElement(), UGUILayoutOptions.AutoLayoutVertical(0, 10));

            // Initial slider values: pace 0.5, volume 1. Changes are forwarded to the controller
            // as they happen.
            pace = new TextSlider("语速", 328, 0.5f, TTSController.OnPace);
            volume = new TextSlider("音量", 328, 1f, TTSController.OnVolume);
            dubbingMixer.AddElements(pace, volume);

            // Its state is exposed through IsAutoAdjustDuration rather than reported by callback.
            autoAdjustDuration = new AutoAdjustDurationToggle("Auto Adjust Duration", UGUILayoutOptions.Size(100, 16, TextAnchor.UpperLeft), UGUILayoutOptions.AutoLayoutElement());

            // The order here is the top-to-bottom order in the content row, which lays children
            // out vertically with 15 spacing.
            contentBar.AddElements(tipBar, remainderBar, dubbingCategoryToggleGroup, dubbingCharacterScrollView, dubbingMixer, autoAdjustDuration);
        }

        /// <summary>
        /// 初始化 OperationBar
        /// </summary>
        private void InitializeOperationBar()
        {
            Sprite sprite = ResMgr.Load<Sprite>("BackGround_Rect_8");
            // Both operation buttons share one background sprite and are 165 wide, anchored to
            // opposite sides of the row.
            audition = new DubbingOperationButton("试听", sprite, OnAudition, Vector2.zero, false, UGUILayoutOptions.Size(165, 32, TextAnchor.MiddleLeft));
            audition.Transition = ButtonColorBlock.Transparent;
            audition.Foreground = new ButtonColorBlock()
            {
                Normal = new Color(0.21568628f, 0.21568628f, 0.22352941f, 1),
                Hovered = new Color(0.015686275f, 0.5882353f, 1, 1),
                Actived = new Color(0.21568628f, 0.21568628f, 0.22352941f, 1),
            };

            compose = new DubbingOperationButton("合成", sprite, OnComposse, Vector2.zero, false, UGUILayoutOptions.Size(165, 32, TextAnchor.MiddleRight));
            compose.Transition = ButtonColorBlock.Transparent;
            compose.Foreground = new ButtonColorBlock()
            {
                Normal = new Color(0.015686275f, 0.5882353f, 1, 1),
                Hovered = new Color(0.19607843f, 0.78431374f, 1, 1),
                Actived = new Color(0.015686275f, 0.5882353f, 1, 1)
            };

            operationBar.AddElements(audition, compose);
        }

        /// <summary>
        /// Waits one frame before creating the element. The null check makes creation happen only
        /// once. The new element is bound to this layout, laid out and then hidden, so the panel
        /// starts invisible.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return null;

            if (Element == null)
            {
                Element = subtitleDubbingPanelUI = CreateBlankInstance<SubtitleDubbingPanelUI>();
                subtitleDubbingPanelUI.Initialize(this);
                UpdateGUIOptions();
                SetVisible(false);
            }
        }
        #endregion

        private void Return()
        {
            GlobalCanvas.Singleton.SubtitlesPanel.OpenSubtitleContentPanel();
        }

        private void Close()
        {
            // Hides the parent layout's game object, not just this panel, so it needs a parent
            // whose element exists.
            Parent.Element.gameObject.SetActive(false);
        }

        private void OnDoLayout()
        {

        }

        #region 表现

        /// <summary>
        /// 显示/隐藏配音面板的相关UI
        /// </summary>
        /// <param name="isActive"></param>
        internal void SetRelatedDubbingUIActive(bool isActive)
        {
            // The title and operation rows stay visible either way, so the user can still return,
            // close or press the operation buttons.
            tabBar.SetVisible(isActive);
            contentBar.SetVisible(isActive);
        }

        internal void SetDubbingSupplierToggleGroup(ToggleData[] toggleDatas)
        {
            supplierToggleGroup.SetToggle(toggleDatas);
        }

        internal void SetRemainderText(int remainder, int total)
        {
            remainderText.SetValue(remainder, total);
        }

        internal void SetDubbingCategoryToggleGroup(string[] categoryNames)
        {
            dubbingCategoryToggleGroup.SetTypes(categoryNames);
            // After the category set is replaced, the selection is reset to the first entry.
            dubbingCategoryToggleGroup.SelectIndex = 0;
        }

        internal void ClearDubbingCharacterScrollView()
        {
            dubbingCharacterScrollView.ClearItems();
        }

        internal void AddDubbingCharacterScrollViewItem(RoleListItem item)
        {
            dubbingCharacterScrollView.AddItem(item);
        }

        internal void OnAudition()
        {
            EvravelDebug.Log("试听语音", "#0F0");

            // The current subtitle's text is written to the controller before every request, so
            // DubbingSubtitle must be set before either operation button is pressed.
            TTSController.OnWriteText(DubbingSubtitle.content);

            TTSController.OnAudition(null);
        }

        internal void OnComposse()
        {
            EvravelDebug.Log("合成语音", "#0F0");

            TTSController.OnWriteText(DubbingSubtitle.content);
            // Same order as audition: text first, then the apply request with a null argument.
            TTSController.OnClickApply(null);
        }

        #endregion
    }
}
