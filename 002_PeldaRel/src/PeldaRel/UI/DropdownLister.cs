/*
 * Builds and tracks the rows of a dropdown list. The generic subclass watches SourceData and marks
 * the lister dirty on change. The next Update then runs Refresh, which destroys the shown rows,
 * clears the options and draws one row per source item at a caret that advances by viewType.
 * Selected rows report back through UpdateValue, which keeps a single Actived row and raises
 * onSelectNewItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.Common;

namespace PeldaRel.UI
{
    public abstract class DropdownLister : RectMonoBehaviour
    {
        public ListViewType viewType = ListViewType.Vertical;
        public Vector2 Size = new Vector2(100, 30);
        public Vector2 Spacing = new Vector2(5, 5);
        public DropDownLi Actived;
        public Action onSelectNewItem;
        public DropDownLi Prefab;

        /// <summary>
        /// Kept in step with alreadyDisplayed, because Draw appends to both. Index i refers to the
        /// same item in each list.
        /// </summary>
        protected List<DropdownOption> dataOptions = new List<DropdownOption>();
        protected List<DropDownLi> alreadyDisplayed = new List<DropDownLi>();

        protected bool isDirty;


        protected abstract void DrawItems();



        /// <summary>
        /// Actived is a UnityEngine.Object, so Unity's null check applies and a destroyed row also
        /// counts as no selection.
        /// </summary>
        public bool isSelected => Actived != null;

        void Update()
        {
            if (isDirty)
            {
                Refresh();
            }
        }

        protected virtual void Refresh()
        {
            // Old rows are destroyed before drawing, so rows from the previous data do not linger.
            // isDirty is cleared last.
            clearAlreadyDisplayed();
            dataOptions.Clear();
            DrawItems();
            isDirty = false;
        }

        internal void UpdateValue(DropDownLi li, bool value)
        {
            // Deselect notices are ignored. Only a newly selected row changes Actived, clears the
            // others and raises onSelectNewItem.
            if (!value) return;
            Actived = li;

            foreach (var i in alreadyDisplayed)
            {
                if (i.IsSelected && li != i)
                {
                    i.IsSelected = false;
                }
            }

            onSelectNewItem?.Invoke();
        }

        void clearAlreadyDisplayed()
        {
            foreach (var i in alreadyDisplayed)
            {
                Destroy(i.gameObject);
            }
            alreadyDisplayed.Clear();
        }
    }

    public abstract class DropdownLister<T> : DropdownLister
    {
        public List<T> SourceData;


        protected abstract DropdownOption CraeteFrom(T data);

        protected override void Start()
        {
            DataStatusMonitor.Monitoring(() => SourceData, gameObject, onSourceDataChanged);
        }

        void onSourceDataChanged()
        {
            isDirty = true;
        }

        protected override void DrawItems()
        {
            // Null or empty data draws nothing, so the list stays empty after the clear in
            // Refresh.
            if (SourceData == null || SourceData.Count == 0) return;

            Vector2 caret = Vector2.zero;


            foreach (var i in SourceData)
            {
                Draw(i, ref caret);
            }
        }

        protected void Draw(T item, ref Vector2 caret)
        {
            var opt = CraeteFrom(item);
            var li = GameObject.Instantiate(Prefab, transform);
            li.gameObject.SetActive(true);
            li.SetOption(opt);
            li.Lister = this;
            li.SetSize(Size);
            // Lister is already set, so this false reaches UpdateValue, which returns at once.
            li.IsSelected = false;
            li.SetPosition(caret);

            alreadyDisplayed.Add(li);
            dataOptions.Add(opt);

            // The lambdas work on a copy because C# forbids capturing a ref parameter. The copy is
            // written back to caret at the end. With the default 100x30 size and 5x5 spacing,
            // vertical rows land at y 0, 35 and 70.
            var copied = caret;
            Action expendHor = () => { copied.x += Size.x; copied.x += Spacing.x; };
            Action expendVer = () => { copied.y += Size.y; copied.y += Spacing.y; };

            switch (viewType)
            {
                case ListViewType.Vertical:
                    expendVer.Invoke();
                    break;
                case ListViewType.Horizon:
                    expendHor.Invoke();
                    break;
                case ListViewType.Grid:
                    float width = this.Rect.rect.width;
                    // In grid mode, for example with a width of 200 and a Size.x plus Spacing.x of
                    // 105, a caret at x = 105 moves down instead of right. x is reset to 0
                    // when it does.
                    if (caret.x + Size.x + Spacing.x > width)
                    {
                        expendVer.Invoke();
                        copied.x = 0;
                    }
                    else
                    {
                        expendHor.Invoke();
                    }

                    break;
                // Unknow leaves the caret unchanged, so every row lands at the same spot.
                case ListViewType.Unknow:
                    break;
            }

            caret = copied;
        }
    }
    public class DropdownOption
    {
        public string OptionName;
    }
}
