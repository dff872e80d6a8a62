/*
 * Builds a layout tab with a grid container of ExportCheckToggle elements, one per CheckToggle
 * passed in, added in argument order. The constructors differ only in whether they set an outer
 * size or a padding, and in whether they store getLevel. The options are kept rather than applied
 * at once. checkMe creates the CheckToggleGroup component at the end of the frame under the
 * parent's element and then applies them. Each activation updates SelectIndex and is forwarded
 * through Action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor.Export
{
    public class CheckToggleGroupTab : UGUILayout
    {
        public Action<ExportCheckToggle> Action;
        public List<ExportCheckToggle> items = new List<ExportCheckToggle>();
        /// <summary>
        /// Handed to every ExportCheckToggle, and it stays null for the constructors that do not
        /// take it.
        /// </summary>
        public Func<Limit, bool> getLevel;
        UGUILayoutOption[] customOptions;
        /// <summary>
        /// Starts at 0, so SelectData reads the first item until a toggle is activated.
        /// </summary>
        int m_selectIndex;
        CheckToggleGroup group;

        public CheckToggleGroupTab(string name, Vector2 size, Func<Limit, bool> getLevel, params CheckToggle[] objs)
        {
            this.getLevel = getLevel;
            this.name = name;
            AddGUIOPT(
                  UGUILayoutOptions.Size((int)size.x, (int)size.y)
              );

            UGUILayout container = new UGUILayout("container",
                      UGUILayoutOptions.Padding(0, 0, 0, 0),
                      UGUILayoutOptions.AutoLayoutGrid(new Vector2(120, 16), 12, AutoLayoutAlign.Mid)
                  );
            AddElements(container);

            AddToggle(container, objs);
        }
        public CheckToggleGroupTab(string name, Vector2 size, params CheckToggle[] objs)
        {
            this.name = name;
            AddGUIOPT(
                  UGUILayoutOptions.Size((int)size.x, (int)size.y)
              );

            UGUILayout container = new UGUILayout("container",
                      UGUILayoutOptions.Padding(0, 0, 0, 0),
                      UGUILayoutOptions.AutoLayoutGrid(new Vector2(120, 16), 12, AutoLayoutAlign.Mid)
                  );
            AddElements(container);

            AddToggle(container, objs);
        }

        public CheckToggleGroupTab(string name, int padding = 0, params CheckToggle[] objs)
        {
            this.name = name;
            AddGUIOPT(
                 UGUILayoutOptions.Padding(padding)
             );

            UGUILayout container = new UGUILayout("container",
                      UGUILayoutOptions.Padding(0, 0, 0, 0),
                      UGUILayoutOptions.AutoLayoutGrid(new Vector2(120, 16), 12,AutoLayoutAlign.Mid)
                  );
            AddElements(container);

            AddToggle(container, objs);
        }

        private void AddToggle(UGUILayout container, CheckToggle[] objs)
        {
            foreach (var item in objs)
            {
                // onActiveHeadToggle is each toggle's activation callback, and item.data travels
                // with the toggle so that SelectData can return it.
                ExportCheckToggle x = new ExportCheckToggle(item, onActiveHeadToggle, getLevel, item.data);
                container.AddElements(x);
                items.Add(x);
            }
        }

        public int SelectIndex
        {
            get => m_selectIndex;
            set { m_selectIndex = value; }
        }

        public int SelectData
        {
            // With no items, indexing throws ArgumentOutOfRangeException.
            get => items[SelectIndex].data;
        }

        private void onActiveHeadToggle(ExportCheckToggle actived)
        {
            // The position is looked up in items, so it follows the order in which toggles were
            // added.
            SelectIndex = items.IndexOf(actived);
            Action?.Invoke(actived);
        }

        private void AddGUIOPT(params UGUILayoutOption[] opts)
        {
            // Replaces earlier options rather than appending to them; each constructor calls this
            // once.
            customOptions = opts;
        }

        protected override IEnumerator checkMe()
        {
            // Creation waits until the end of the frame, and Parent's element is read only then.
            yield return new WaitForEndOfFrame();
            if (Element == null)
            {
                var group = new GameObject(name).AddComponent<RectTransform>();
                var parent = Parent?.Element?.transform;
                // Without a parent element, the new object is left without a parent.
                if (parent) group.SetParent(parent);
                this.group = group.gameObject.AddComponent<CheckToggleGroup>();
                this.Element = this.group;

                // The options are applied after Element is set, so they act on the new group
                // object.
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
