/*
 * Tab strip that builds one SettingSubChange button per label, lays them out left to right, and
 * slides a highlight rectangle under the selected one. SetList reuses existing buttons and loads
 * new ones only when the list grows. A click goes through SelectIndex, which stores the index,
 * marks the button and retargets the highlight before reporting the index to onSelectIndex. The
 * animation fields are shared: CheckToggleAnimate sets the start and target, and the single
 * running Animate coroutine reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{

    [Alias(prefabName = "EditorUI/SettingUI/Part/Tab/SettingChange")]
    public class SettingChange : UIElement
    {
        [SerializeField]
        private List<string> list = new List<string>();

        private List<SettingSubChange> changes = new List<SettingSubChange>();
        public Action<int> onSelectIndex;

        [SerializeField]
        private float duration = 0.125f;
        [SerializeField]
        private RectTransform rect;
        [SerializeField]
        private RectTransform selectRect;
        /// <summary>
        /// Selected tab. -1, or any value outside the button range, leaves every button unselected
        /// and the highlight where it is.
        /// </summary>
        [SerializeField]
        private int index;

        private float lastWidth;
        private float endWidth;
        private Vector2 lastPosition;
        private Vector2 endPositon;
        private float endTime;

        /// <summary>
        /// Non-null only while Animate is running, which keeps a second coroutine from starting.
        /// </summary>
        private IEnumerator animCoroutine;
        
        protected override void Start()
        {
            SetList(this.list);
            SelectIndex(this.index);
        }
        public void SetList(List<string> list)
        {
            this.list = list;
            CreateList();
        }

        public void SetIndex(int index)
        {
            this.index = index;
            Refresh();
        }

        private void CreateList()
        {
            SettingSubChange subItem;
            //清理未使用的子物体
            if (this.changes.Count > this.list.Count)
            {
                for(int i = this.list.Count; i < this.changes.Count; i++)
                {
                    this.changes[i].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < this.list.Count; i++)
            {
                if (i < this.changes.Count)
                {
                    this.changes[i].gameObject.SetActive(true);
                    subItem = this.changes[i];
                }
                else
                {
                    // The pool grows only here; hidden buttons left over from a longer earlier
                    // list are reused first.
                    subItem = UIMgr.Load<SettingSubChange>(this.rect);
                    this.changes.Add(subItem);
                }
                subItem.SetLabel(this.list[i]);
                subItem.SetIndex(i);
                // The handler is reassigned on every rebuild, so reused buttons also report
                // through SelectIndex.
                subItem.onClick = SelectIndex;
            }
            this.DrawSubSize();
        }

        private void DrawSubSize()
        {
            // Fixed 10-unit gap before the first button and between buttons: widths 40 and 60 put
            // the buttons at x 10 and x 60. Hidden buttons still take part in this layout.
            float width = 10;
            float x = 0;
            x = width;
            for (int i = 0; i < this.changes.Count; i++)
            {
                this.changes[i].Rect.anchoredPosition = new Vector2(x, 0);
                x += (this.changes[i].Width + width);
            }
        }

        private void ClearSelect()
        {
            for(int i = 0; i < this.changes.Count; i++)
            {
                this.changes[i].SetSelect(false);
            }
        }

        public void Refresh()
        {
            this.ClearSelect();
            for(int i = 0; i < this.changes.Count; i++)
            {
                if (this.index == i)
                {
                    this.changes[i].SetSelect(true);
                    // The target keeps the highlight's own y and takes the selected button's world
                    // x and its width.
                    endPositon = new Vector2(this.changes[i].Rect.position.x, this.selectRect.position.y);
                    endWidth = this.changes[i].Width;
                    CheckToggleAnimate();
                    return;
                }
            }
        }

        private void SelectIndex(int index)
        {
            this.SetIndex(index);
            if (index != -1)
            {
                this.onSelectIndex?.Invoke(index);
            }
        }

        private void CheckToggleAnimate()
        {
            // Calling this mid-animation restarts the timing from the highlight's current position
            // and width, so the running coroutine glides toward the new target.
            this.endTime = Time.time + this.duration;
            lastPosition = this.selectRect.position;
            lastWidth = this.selectRect.sizeDelta.x;
            if (this.animCoroutine == null)
            {
                this.animCoroutine = this.Animate();
                CoroutineProcessor.Begin(this.animCoroutine, "anim_toggle");
            }
        }

        private IEnumerator Animate()
        {
            while (endTime > Time.time)
            {
                // ratio runs from 0 to 1 over the duration: with 0.125 s total and 0.0625 s left,
                // 0.0625 / 0.125 = 0.5, which places the highlight halfway between start and
                // target.
                float ratio = endTime - Time.time;
                ratio /= duration;
                ratio = 1 - Mathf.Clamp01(ratio);
                var dis = endPositon - this.lastPosition;
                var posNow = this.lastPosition + dis * ratio;
                this.selectRect.position = posNow;
                var dw = this.endWidth - this.lastWidth;
                selectRect.sizeDelta = new Vector2(this.lastWidth + dw * ratio, this.selectRect.sizeDelta.y);
                yield return new WaitForEndOfFrame();
            }
            // Snaps to the exact target after the loop, because the last frame can end short of
            // ratio 1. Then it clears the handle so the next selection can start a new coroutine.
            this.selectRect.position = this.endPositon;
            this.selectRect.sizeDelta = new Vector2(this.endWidth, this.selectRect.sizeDelta.y);
            this.animCoroutine = null;
        }

    }

}
