/*
 * Builds a tab strip with one HeadToggle per Toggle in a horizontal row, plus a thin underline
 * that slides under whichever toggle turns on. The underline container is added before the toggle
 * row. checkMe later creates the HeadToggleGroup component that the TextToggleBlocks look up on
 * their parent transform, and then applies the stored size. Each activation moves the line and is
 * forwarded through Action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using Strong = H5.Strong;

namespace PeldaRel.UI.EvravelEditor.Export
{
    public class HeadToggleGroupTab : UGUILayout
    {
        public Action<HeadToggle> Action;
        public List<HeadToggle> items = new List<HeadToggle>();
        UGUILayoutOption[] customOptions;
        UGUILayout selectLine;
        AnimateTask slideAnim;

        QualaDex.Serializable.ColorProfile colors = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>();
        public HeadToggleGroupTab(string name, Vector2 size, params Toggle[] objs)
        {
            this.name = name;
            AddGUIOPT(
                  UGUILayoutOptions.Size((int)size.x, (int)size.y)
              );
            var container = new UGUILayout("toggles",
                    UGUILayoutOptions.Padding(4, 4, 0, 0),
                    UGUILayoutOptions.AutoLayoutHorizon(18, AutoLayoutAlign.Mid)
                );
            AddLine();
            AddElements(container);
            AddToggle(container, objs);
        }

        private void AddToggle(UGUILayout container, Toggle[] objs)
        {
            foreach (var item in objs)
            {
                HeadToggle x = new HeadToggle(item.label, onActiveHeadToggle);
                container.AddElements(x);
                items.Add(x);
            }
        }

        private void AddLine()
        {
            var container = new UGUILayout("selectcontainer",
                           UGUILayoutOptions.Padding(0, 0, 34, 0)
                       );
            // The line starts 100 by 2, and DrawLine later sets its width to the active toggle's
            // width.
            selectLine = new UGUILayout("selectLine",
                      UGUILayoutOptions.Background(colors["Toggle激活"]),
                      UGUILayoutOptions.Size(100, 2),
                      UGUILayoutOptions.AutoLayoutElement()
                  );
            container.AddElements(selectLine);
            AddElements(container);
        }

        private void AddGUIOPT(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }

        private void onActiveHeadToggle(HeadToggle actived)
        {
            DrawLine(actived);
            Action?.Invoke(actived);
        }

        private void DrawLine(HeadToggle actived)
        {
            // Returns without moving when either rect does not exist yet, for example before the
            // elements have been created.
            if (!selectLine.Rect) return;
            if (!actived.toggle.Rect) return;
            var item = actived.toggle.Rect.anchoredPosition;
            var from = this.selectLine.Rect.anchoredPosition;
            var to = this.selectLine.Rect.anchoredPosition;
            // Only x changes: a toggle at x = 60 gives a target of 64, and y stays where the line
            // already is.
            to.x = item.x + 4;
            var size = new Vector2(actived.toggle.Rect.sizeDelta.x, selectLine.Rect.sizeDelta.y);
            // The width changes at once, and only the position is animated.
            selectLine.Rect.sizeDelta = size;
            // An unfinished slide is skipped before the new tween of 0.125 starts.
            slideAnim?.Skip();
            this.slideAnim = UIAnim.tween(
                selectLine.Rect, from, to, Strong.MemberInfo<RectTransform, Vector2>((line) => line.anchoredPosition), 0.125f
                );
        }

        protected override IEnumerator checkMe()
        {
            yield return new WaitForEndOfFrame();
            if (Element == null)
            {
                var group = new GameObject(name).AddComponent<RectTransform>();
                var parent = Parent?.Element?.transform;
                if (parent) group.SetParent(parent);
                // TextToggleBlock.Start looks up this component on its parent transform in order
                // to register.
                Element = group.gameObject.AddComponent<HeadToggleGroup>();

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
