/*
 * Builds the subtitle window as a nested layout tree and owns the controller that handles its
 * close button and tab selector. The constructor loads the shared colour profile if it is not
 * already set, then creates the controller and two panels: dubbing, and content with header, tabs,
 * scroll view and subtitle list. checkMe creates the SubtitlePageUI instance at a fixed size and
 * top-left position and links it back to this page, and AfterCheckUI then selects the content tab.
 * The Open methods forward to that instance, so checkMe must have run first.
 */
using System.Collections;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI.Subtitles;
using PeldaRel.UI.TTS;

namespace PeldaRel.UI
{
    /// <summary>
    /// 字幕UI（主面板）
    /// </summary>
    public class SubtitlesPage : UGUILayout, IPanelObserver
    {
        /// <summary>
        /// 色卡
        /// </summary>
        public static ColorProfile colors;


        public SubtitlePageUI SubtitlePageUI { get; private set; }

        UGUILayout subtitlePanel;
        private SubtitlesController controller;

        private TextBoxToggle toggle;
        internal SubtitleListPanel subtitlelist;
        internal ExteriopScrollView exteriopScrollView;
        internal UGUILayout exteriopViewport;
        internal SubtitlesExteriopUI subtitleExterior;
        SubtitleDubbingPanel subtitleDubbingPanel;


        /// <summary>
        /// 字幕
        /// </summary>
        /// <param name="name"></param>
        public SubtitlesPage(string name) : base(name, GetCustomOptions())
        {
            if (!colors)
            {
                colors = AM3D.program.App.Setting.Get<ColorProfile>("TTS配色");
            }
            controller = new SubtitlesController(this);
            Init();
        }

        internal UGUILayout SubtitlePanel => subtitlePanel;
        internal SubtitleDubbingPanel SubtitleDubbingPanel => subtitleDubbingPanel;

        /// <summary>
        /// Static because the base constructor needs these options before the constructor body
        /// runs, which is why the colours are loaded here as well.
        /// </summary>
        private static UGUILayoutOption[] GetCustomOptions()
        {
            if (!colors)
            {
                colors = AM3D.program.App.Setting.Get<ColorProfile>("TTS配色");
            }

            return new UGUILayoutOption[] {
                            UGUILayoutOptions.Background(colors["语音合成背景色"], "main_view_background"),
                            UGUILayoutOptions.MaskGraphic(0,0,0,0,0,0)
    };
        }

        private void Init()
        {
            subtitleDubbingPanel = new SubtitleDubbingPanel("字幕配音", new UGUILayoutOption[] {
                            UGUILayoutOptions.Padding(20),
                            UGUILayoutOptions.Background(colors["语音合成背景色"], "main_view_background"),
                           });
            subtitlePanel = new UGUILayout("字幕", new UGUILayoutOption[] {
                            UGUILayoutOptions.Padding(20),
                            UGUILayoutOptions.Background(colors["语音合成背景色"], "main_view_background"),
                            });
            // Both panels are children of this page; SubtitlePageUI switches between them through
            // sibling order and visibility.
            AddElements(subtitlePanel, subtitleDubbingPanel);


            /// 标题
            var head = new UGUILayout("head",
                UGUILayoutOptions.Height(13, 0, 0, 0)
                );

            /// 以下主面板
            var main = new UGUILayout("main",
                UGUILayoutOptions.Padding(0, 0, 36, 0)
                );


            CreateHead(head);
            CreateMain(main);

            subtitlePanel.AddElements(head, main);


        }

        private void CreateHead(UGUILayout container)
        {
            TitleCloseUI titleCloseUI = new TitleCloseUI("字幕", controller.OnClose);
            container.AddElements(titleCloseUI);
        }

        private void CreateMain(UGUILayout container)
        {


            ToggleData toggle1 = new ToggleData("字幕内容");
            ToggleData toggle2 = new ToggleData("字幕外观");

            toggle = new TextBoxToggle("字幕面板选择器", new ToggleData[] {
                toggle1, toggle2
            }, new Vector2(340, 36), colors["深框背景色"], colors["灰色按钮色"], controller.OnSelectToggle);

            exteriopScrollView = new ExteriopScrollView("Exteriop ScrollView",
                UGUILayoutOptions.Padding(0, 0, 56, 0),
                UGUILayoutOptions.Background(new Color(1f, 1f, 1f, 0f), "main_view_background")
                );

            exteriopViewport = new UGUILayout("Viewport",
                UGUILayoutOptions.Padding(0),
                UGUILayoutOptions.MaskGraphic(0, 0, 0, 0, 0, 0)
                );

            subtitleExterior = new SubtitlesExteriopUI();

            subtitlelist = new SubtitleListPanel();

            container.AddElements(toggle);
            container.AddElements(exteriopScrollView);
            container.AddElements(subtitlelist);
            // ExteriopScrollView.AfterCheckUI takes Children[0].Children[0] as its scroll content,
            // which resolves to subtitleExterior through this viewport, so this nesting must stay
            // as it is.
            exteriopScrollView.AddElements(exteriopViewport);
            exteriopViewport.AddElements(subtitleExterior);
        }
        protected override IEnumerator checkMe()
        {
            if (Element == null)
            {
                Element = SubtitlePageUI = CreateBlankInstance<SubtitlePageUI>();
                Element.name = name;

                Element.gameObject.AddComponent<GlobalPopupPanel>();

                UpdateGUIOptions();
                // Top-left anchors and pivot make anchoredPosition the window's top-left corner,
                // which SubtitlePageUI's drag limits assume; the window starts 20 right and 30
                // down at 380x684.
                Rect.anchorMin = Rect.anchorMax = Rect.pivot = new Vector2(0, 1);
                Rect.anchoredPosition = new Vector2(20, -30);
                Rect.sizeDelta = new Vector2(380, 684);
                SubtitlePageUI.Initialize(this);


            }
            yield return null;
        }


        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // Passes the first tab's label so the window opens on the content tab.
            controller.OnSelectToggle("字幕内容");
        }



        internal void OpenSubtitleContentPanel()
        {
            SubtitlePageUI.OpenSubtitleContentPanel();
        }

        internal void OpenSubtitleDubbingPanel()
        {
            SubtitlePageUI.OpenSubtitleDubbingPanel();
        }

        public void RefreshPanel()
        {
            subtitleExterior.RefreshPanel();
        }
    }
}
