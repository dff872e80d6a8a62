/*
 * Builds one row of the export list: a layout 520 wide that stacks a title label above a
 * horizontal content layout, which callers fill through AddElementsToContent. The size and layout
 * options are stored in the constructor. checkMe applies them once it has created a plain UILayout
 * object at the end of the frame under the parent's element. The title colour comes from the app's
 * colour profile setting.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor.Export
{
    public class ExportListItem : UGUILayout
    {
        UnityGUIFramework.Essential.Label tltie;
        UGUILayout content;
        UGUILayoutOption[] customOptions;
        /// <summary>
        /// This is read during field initialisation, before the constructor body runs, so AddTltie
        /// can already use it.
        /// </summary>
        QualaDex.Serializable.ColorProfile colors = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>();
        public ExportListItem(string name, int height, AutoLayoutAlign autoLayout)
        {
            this.name = name;
            AddOptions(
                  UGUILayoutOptions.Size(520, height),
                   UGUILayoutOptions.AutoLayoutVertical(15, AutoLayoutAlign.Mid),
                   UGUILayoutOptions.AutoLayoutElement()
              );
            // The title is added before the content, which sets their order in the vertical
            // layout.
            AddTltie(name);
            AddContent(autoLayout);

        }

        private void AddOptions(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }
        private void AddTltie(string name)
        {
            // The title is 100 by 13 and marked as an auto-layout element, so the row's vertical
            // layout positions it.
            UGUILayoutOption[] els = {
                  UGUILayoutOptions.AutoLayoutElement(), UGUILayoutOptions.Size(100, 13)
              };
            tltie = new UnityGUIFramework.Essential.Label(name, colors["Toggle待机"], 13, FontStyle.Normal, 1, false, TextAnchor.MiddleLeft, HorizontalWrapMode.Overflow, VerticalWrapMode.Overflow, null, false, true, els);
            AddElements(tltie);
        }
        private void AddContent(AutoLayoutAlign autoLayout)
        {
            // The result is cast to reach target, which points the horizontal layout at the
            // content element itself.
            var ux = UGUILayoutOptions.AutoLayoutHorizon(20, autoLayout) as UGUILayoutAutoLayout;
            ux.target = UILayoutAutoLayoutTarrget.Self;
            content = new UGUILayout(
                  "content",
                  ux,
                  UGUILayoutOptions.Padding(0, 0, 28, 0)
              );
            AddElements(content);
        }

        public void AddElementsToContent(params UGUIElement[] elements)
        {
            // content is created in the constructor, so this works right after construction,
            // before checkMe runs.
            content.AddElements(elements);
        }

        protected override IEnumerator checkMe()
        {
            yield return new WaitForEndOfFrame();
            if (Element == null)
            {
                var group = new GameObject(name).AddComponent<RectTransform>();
                var parent = Parent?.Element?.transform;
                if (parent) group.SetParent(parent);
                Element = group.gameObject.AddComponent<UILayout>();

                if (customOptions != null)
                {
                    foreach (var fn in customOptions)
                    {
                        fn.Apply(this);
                    }
                }
            }
        }
    }
}
