/*
 * Builds the text-to-speech window as a tree of UGUILayout elements and routes its behaviour to a
 * TTSController created in the constructor, whose handlers are wired to the page's controls apart
 * from the close button. The constructor loads the colour profile, stores the size and background
 * options, and builds the layout tree through Init. The GameObject itself is only created later in
 * checkMe, which attaches TTSPageUI, a popup panel, a CanvasGroup and an AudioSource and then
 * applies the stored options. AfterCheckUI then syncs the history button and sets IsInstantiated,
 * which TTSPageUI checks each frame before asking the controller to refresh the account balance.
 */
using LitJson;
using QualaDex;
using QualaDex.Serializable;
using Evravel.TTS.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI;
using PeldaRel.UI.TTS;
using PeldaRel.Common;

namespace PeldaRel.UI
{
    /// <summary>
    /// 语音合成界面
    /// </summary>
    public class TTSPage :UGUILayout
    {
        private TTSPageUI                       ttsPageUI;
        /// <summary>
        /// Static, so every TTSPage shares one profile, and each new page's constructor loads it
        /// again; the Create methods look up their colours in it by name.
        /// </summary>
        public  static ColorProfile             colors;
        /// <summary>
        /// Size and background options given in the constructor; they are kept here until checkMe
        /// has created Element and then applied to this layout.
        /// </summary>
        private UGUILayoutOption[]              customOptions;
        public  TextButton                      applyBtn;
        public  IconTextButton                  audition;
        public  TextBoxToggle                   supplierToggle;
        public  UGUILayout                      remainTips;
        public  TextButtonToggle                typeToggle;
        public  TipsLabel                       tipLabel;
        public  TipsLabel                       onlineTipLabel;
        public  ListView                        listView;
        public  IconButton                      historyButton;
        public  IconButton                      downloadButton;
        public  AudioSource                     source;
        public  TTSHistory                      historyPop;
        public  CanvasGroup                     canvasGroup;
        public  LoadingPnl                      loadingPnl;
        public  TTSController                   TTSController { get; private set; }
        public  Action                          BuyFun;
        public  Action<TTSData>                 CompletedFun;
        public  Action<TTSData>                 CompleteFun;
        public  Action                          SaveAsHistoryFun;
        public  Action                          CloseFun;
        public  Action                          CancelFun;
        public  Action<string>                  DownloadedFun;
        /// <summary>
        /// Set in AfterCheckUI; until then TTSPageUI skips its per-frame balance refresh.
        /// </summary>
        internal bool                           IsInstantiated { get; private set; }

        /// <summary>
        /// Order matters. colors must be loaded before AddGUI and Init, which index it, and
        /// TTSController must exist before Init, because its handlers are passed into the controls
        /// as they are built.
        /// </summary>
        public TTSPage(string name)
        {
            colors = AM3D.program.App.Setting.Get<ColorProfile>("TTS配色");
            this.name = name;
            AddGUI(UGUILayoutOptions.Size(876, 590, UGUILayoutOption.Align.Auto),
                   UGUILayoutOptions.Background(colors["语音合成背景色"], "main_view_background"));

            TTSController = new TTSController(this);
            Init();
        }

        private void AddGUI(params UGUILayoutOption[] opts) => customOptions = opts;


        /// <summary>
        /// Builds content with head, main and tail children, then adds the history popup as a
        /// sibling of content, wired to the controller's AddHistoryItem and hidden at start.
        /// </summary>
        private void Init()
        {
            UGUILayout content = new UGUILayout("content", UGUILayoutOptions.Padding(20));
            AddElements(content);
            UGUILayout head = new UGUILayout("head", UGUILayoutOptions.Height(13));
            UGUILayout main = new UGUILayout("main", UGUILayoutOptions.Padding(0, 0, 36, 50));
            // The 32-high tail row is aligned to the bottom and its buttons flow horizontally, 10
            // apart, toward the middle right, which puts apply and cancel at the lower right.
            UGUILayout tail = new UGUILayout("tail", 
                                             UGUILayoutOptions.Height(32, UGUILayoutOption.Align.Bottom, solo: true),
                                             UGUILayoutOptions.AutoLayoutHorizon(10, AutoLayoutAlign.MiddleRight));

            CreateHead(head);
            CreateMain(main);
            CreateTail(tail);

            content.AddElements(head);
            content.AddElements(main);
            content.AddElements(tail);

            historyPop = new TTSHistory("历史记录", new Vector2(320, 400));
            historyPop.addItemFun = TTSController.AddHistoryItem;
            AddElements(historyPop);
            historyPop.Visible = false;
        }

        private void CreateHead(UGUILayout container)
        {
            Label title = new Label("语言合成",
                                    colors["标题文字"], 13,
                                    align: TextAnchor.MiddleLeft,
                                    opts: new[]
                                    {
                                        UGUILayoutOptions.AutoLayoutElement(),
                                        UGUILayoutOptions.Size(100, 13, default(UGUILayoutOption.Align)),
                                    });

            // The close button only hides the page through SetVisible(false). Its background
            // transition is transparent, so only the icon tint changes: red on hover, grey when
            // deactivated.
            Button closeBtn = new Button("", ResMgr.Load<Sprite>("CloseWindow"), Close, default, false, 
                                         UGUILayoutOptions.Size(13, 13,
                                         UGUILayoutOption.Align.Right));
            closeBtn.Transition = ButtonColorBlock.Transparent;
            closeBtn.Foreground = new ButtonColorBlock()
            {
                Deactived = Color.grey,
                Actived = Color.white,
                Hovered = Color.red,
                Normal = Color.white,
            };

            container.AddElements(title, closeBtn);
        }

        private void CreateMain(UGUILayout container)
        {
            // The page is 876 wide with 20 padding on each side, so content is 836 wide; the 506
            // left panel and the 310 right panel fill 816 of that and leave a 20 gap between them.
            UGUILayout left = new UGUILayout("left", UGUILayoutOptions.Width(506, UGUILayoutOption.Align.Left),        
                                             UGUILayoutOptions.Background(colors["深框背景色"], "main_view_background"));


            UGUILayout right = new UGUILayout("right",  UGUILayoutOptions.Width(310, UGUILayoutOption.Align.Right),  
                                              UGUILayoutOptions.AutoLayoutVertical(space: 15));

            CreateLeft(left);
            CreateRight(right);

            container.AddElements(left);
            container.AddElements(right);
        }

        private void CreateTail(UGUILayout container)
        {
            // Apply starts deactivated; nothing in this file turns it on.
            applyBtn = new TextButton("应用",
                                      new[] { colors["主色"], colors["主色over"], colors["主色down"] },
                                      TTSController.OnClickApply);
            applyBtn.IsActivate = false;

            TextButton cancelBtn = new TextButton("取消",
                                                  new[] { colors["灰色按钮色"], colors["灰色按钮颜色over"], colors["灰色按钮颜色down"] },                                     
                                                  TTSController.OnCancel);

            container.AddElements(applyBtn);
            container.AddElements(cancelBtn);
        }

        private void CreateRight(UGUILayout container)
        {
            // The right column is a vertical auto layout with spacing 15, so its children stack in
            // the order they are added below: loading panel, supplier toggle, balance row,
            // category toggle, then the list.
            loadingPnl = new LoadingPnl("tts数据加载中");

            ToggleData tog1 = new ToggleData("阿里云");
            ToggleData tog2 = new ToggleData("标贝");
            ToggleData tog3 = new ToggleData("微软");

            // Three supplier choices in one 310 by 36 box; the selection goes to OnSelectSupplier.
            supplierToggle = new TextBoxToggle("供应商分类",
                                               new[] { tog1, tog2, tog3 },
                                               new Vector2(310, 36),                                                      
                                               colors["深框背景色"], colors["灰色按钮色"],      
                                               TTSController.OnSelectSupplier);
            remainTips = new UGUILayout("剩余提示", UGUILayoutOptions.Background(colors["填充色"], "main_view_background"),
                                        UGUILayoutOptions.Size(310, 36, default(UGUILayoutOption.Align)),                
                                        UGUILayoutOptions.AutoLayoutElement());

            // Seven category buttons of 46 by 26, spaced 5, in a 310 by 57 area.
            typeToggle = new TextButtonToggle("角色分类列表",
                                              new[] { "通用", "童声", "客服", "英文", "方言", "文学", "直播" },
                                              new Vector2(310, 57),                                       
                                              new Vector2(46, 26),                                           
                                              TTSController.OnSelectType, spacing:5);
            // Registers OnDoLayout with the category toggle so the list's size can be recomputed
            // from the toggle's layout pass.
            typeToggle.AddDoloyoutFun(OnDoLayout);

            listView = new ListView("角色列表", new Vector2(310, 290), new Vector2(150, 50));
            listView.OnClickItem = TTSController.OnSelectItem;

            container.AddElements(loadingPnl);
            container.AddElements(supplierToggle);
            container.AddElements(remainTips);
            container.AddElements(typeToggle);
            container.AddElements(listView);

            // The balance row is filled only after remainTips has been placed in the column.
            CreateRemain(remainTips);
        }

        private void CreateRemain(UGUILayout container)
        {
            // Balance label in the 310 by 36 remainTips row; the buy button beside it is aligned
            // right and shifted 5 to the left.
            onlineTipLabel = new TipsLabel("剩余彩点:",0, 0, new Vector2(200, 36), colors["文本图标"], 0, type: TipsType.label_value_value);

            TextButton buyBtn = new TextButton("购买彩点", new[] { colors["购买背景色"], colors["购买背景色"] }, colors["购买文本色"], TTSController.OnBuy);
            buyBtn.AddGUI(UGUILayoutOptions.Size(62, 26, UGUILayoutOption.Align.Right, offsetX:-5));

            container.AddElements(onlineTipLabel);
            container.AddElements(buyBtn);
        }
        private void CreateLeft(UGUILayout container)
        {
            // The 28 in inputArea's padding equals the height of the tail row placed beside it,
            // which holds the character counter and the history and download icons.
            InputArea inputArea = new InputArea("inputArea", "请输入文本...",UGUILayoutOptions.Padding(0, 0, 0, 28));
            inputArea.onTypingText = TTSController.OnWriteText;

            UGUILayout content = new UGUILayout("content", UGUILayoutOptions.Padding(10, 10, 10, 61));
            UGUILayout tail = new UGUILayout("tail", UGUILayoutOptions.Height(28, UGUILayoutOption.Align.Bottom, solo: true));
            // A 50-high strip at the bottom of the left panel that holds the pace and volume
            // sliders and the audition button.
            UGUILayout setting = new UGUILayout("setting", UGUILayoutOptions.Height(50, UGUILayoutOption.Align.Bottom, 
                                                                                    1, 1, -1, true),
                                                           UGUILayoutOptions.Background(colors["语音合成背景色"], "TTS_Bg_Low_Round"));

            container.AddElements(setting);
            container.AddElements(content);
            content.AddElements(tail);
            content.AddElements(inputArea);

            CreateTextAreaTail(tail);
            CreateSettingContainer(setting);
        }

        private void CreateSettingContainer(UGUILayout container)
        {
            UGUILayout content = new UGUILayout("content", UGUILayoutOptions.Padding(15,15,10,10),
                                                           UGUILayoutOptions.AutoLayoutHorizon(space: 17));

            // Both sliders are 187 wide and send their changes to OnPace and OnVolume.
            TextSlider pace = new TextSlider("语速", 187, 0.5f, TTSController.OnPace);
            TextSlider volume = new TextSlider("音量", 187, 1, TTSController.OnVolume);

            audition = new IconTextButton("试听", new Vector2(69, 30),                                                
                                          new[] { colors["按钮背景色"], colors["按钮背景色hover"] }, TTSController.OnAudition);
            // Audition starts deactivated, as does download below; nothing in this file turns them
            // on.
            audition.IsActivate = false;

            content.AddElements(pace);
            content.AddElements(volume);
            content.AddElements(audition);

            container.AddElements(content);
        }

        private void CreateTextAreaTail(UGUILayout container)
        {
            // The remaining-characters counter starts at TTSController.maxTextLength.
            tipLabel = new TipsLabel("当前剩余字数:", TTSController.maxTextLength, new Vector2(200, 28),
                                     colors["文本图标"], TipsType.label_value);                                             //提示
            UGUILayout tail = new UGUILayout("IconButtonContent", UGUILayoutOptions.AutoLayoutHorizon(5, AutoLayoutAlign.UpperRight),
                                             UGUILayoutOptions.Padding(0),
                                             UGUILayoutOptions.AutoLayoutElement());

            historyButton = new IconButton("历史记录", "TTS_History", colors["按钮背景色"], colors["按钮背景色hover"],         //历史记录接口
                                           Color.white, TTSController.OnHistory);
            // History starts active, but CheckedHistory turns it off again in AfterCheckUI if
            // there are no saved entries.
            historyButton.IsActivate = true;

            downloadButton = new IconButton("下载", "TTS_Download", colors["按钮背景色"], colors["按钮背景色hover"],
                                            Color.white, TTSController.OnDownload);
            downloadButton.IsActivate = false;

            container.AddElements(tipLabel);
            container.AddElements(tail);

            tail.AddElements(downloadButton);
            tail.AddElements(historyButton);
        }

        protected override IEnumerator checkMe()
        {
            // Waits for the end of the frame, then builds only while Element is null, so a
            // repeated check does nothing.
            yield return new WaitForEndOfFrame();
            if (Element == null)
            {
                RectTransform rect = new GameObject(name).AddComponent<RectTransform>();

                // With no parent element the new object stays at the scene root.
                Transform parent = Parent?.Element?.transform;
                if (parent)
                    rect.SetParent(parent);
                // Element and ttsPageUI refer to the same component, which gets a back reference
                // to this page for its per-frame balance check.
                Element = ttsPageUI = rect.gameObject.AddComponent<TTSPageUI>();
                ttsPageUI.Initialize(this);

                /// 给TTS界面添加一个全局控件弹窗
                Element.gameObject.AddComponent<GlobalPopupPanel>();

                canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
                // Options stored by AddGUI are applied only here, once Element exists.
                if (customOptions != null)
                {
                    foreach (UGUILayoutOption o in customOptions)
                    {
                        o.Apply(this);
                    }
                }
                // The audio source goes on the same GameObject, so this step needs Element and
                // comes last.
                InitAudioPlayer();
            }
        }
         
        protected override IEnumerator AfterCheckUI()
        {
            // Syncs the history button before IsInstantiated opens the per-frame balance refresh
            // in TTSPageUI.
            CheckedHistory();
            //update panel info
            EvravelDebug.TipsWarning("`update panel info");
            IsInstantiated = true;
            yield break;
        }

        private void Close()
        {
            SetVisible(false);
        }

        private void InitAudioPlayer()
        {
            // A non-spatial source: spatialBlend 0 makes it fully 2D in Unity, pan is centred, and
            // it does not play on awake.
            source = Element.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.volume = 1;
            source.pitch = 1;
            source.panStereo = 0;
            source.spatialBlend = 0;
            source.reverbZoneMix = 1;
        }

        private void OnDoLayout()
        {
            // Fills the parent's width and takes what remains of its height. Example: parent
            // height 500, supplier toggle 36 and category toggle 57 give 500 - 36 - 36 - 57 - 45 =
            // 326. The first 36 equals remainTips' height.
            listView.Rect.sizeDelta = new Vector2(listView.Parent.Rect.rect.width, listView.Parent.Rect.rect.height -  36 - supplierToggle.Rect.sizeDelta.y - typeToggle.Rect.sizeDelta.y - 45);
        }

        public void CheckedHistory()
        {
            // The history button stays enabled only while TTSHistoryMgr holds at least one entry.
            if (TTSHistoryMgr.Count == 0)
            {
                historyButton.IsActivate = false;
                return;
            }
            historyButton.IsActivate = true;
        }

        private class jsonParser : IJsonParse
        {
            public string ToJson<T>(T obj)
            {
                return JsonMapper.ToJson(obj);
            }

            public T ToObject<T>(string json)
            {
                return JsonMapper.ToObject<T>(json);
            }

            public object ToObject(string json)
            {
                return JsonMapper.ToObject(json);
            }
        }
    }


    /// <summary>
    /// Per-frame companion component, added to the page's GameObject in checkMe and linked back to
    /// the page through Initialize.
    /// </summary>
    class TTSPageUI : UILayout
    {
        private TTSPage ttsPage;

        internal void Initialize(TTSPage ttsPage)
        {
            this.ttsPage = ttsPage;
        }

        private void Update()
        {
            UpdateColorfulDotsBalance();
        }

        private void UpdateColorfulDotsBalance()
        {
            // Returns early until the page is instantiated and the account is logged in. After
            // that it starts the controller's OnDrawOnlineTips(5) as a named CoroutineProcessor
            // task on each frame in which IsUpdateCorlorfulDots reads false.
            if (!ttsPage.IsInstantiated)
                return;
            if (!AccountCenter.IsLogin)
                return;

            if (!ttsPage.TTSController.IsUpdateCorlorfulDots)
                CoroutineProcessor.Begin(ttsPage.TTSController.OnDrawOnlineTips(5), "刷新彩点信息");
        }
    }
}
