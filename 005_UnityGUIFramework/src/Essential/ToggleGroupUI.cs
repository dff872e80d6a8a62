/*
 * Keeps the toggles under one parent mutually exclusive. When a joined toggle turns on, its value
 * event calls SetActived, which switches every other toggle off. A change flag, set by joins and
 * selections, makes Update raise onActiveToggleChanged with the toggle that is on. A listener
 * added in Start clears the flag, so the event fires once per change. Listeners exist only from
 * Start onward, so an onToggleAdded raised earlier reaches none of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityGUIFramework.Essential
{
    /// <summary>
    /// 当前Toggle对象被选中改变事件结构体
    /// </summary>
    public class UGUIToggleEvent : UnityEvent<ToggleUI>
    {

    }
    /// <summary>
    /// Toggle容器，用于管理容器下Toggle对象
    /// </summary>
    public class ToggleGroupUI : MonoBehaviour
    {
        public ToggleGroup Group;

        List<ToggleUI> toggles = new List<ToggleUI>();
        bool isChecking = false;
        //检测Group是否更改，最终调用容器的toggle对象变更事件
        bool isToggleGroupChanged = false;

        public UGUIToggleEvent onToggleAdded = new UGUIToggleEvent();
        public UGUIToggleEvent onActiveToggleChanged = new UGUIToggleEvent();

        //监听添加Toggle对象事件
        void Start()
        {
            onToggleAdded.AddListener(onAddToggle);
            //第一个选中状态确定
            onToggleAdded.AddListener(checkIsFirstOn);
            //容器内Toggle选择变化，通知监听者：选中对象
            onActiveToggleChanged.AddListener(tg => { isToggleGroupChanged = false; });
        }
        //当添加一个toggle对象，确保有我们需要的第一个对象是选中状态
        void checkIsFirstOn(ToggleUI arg0)
        {
            // Does nothing once any toggle is on; otherwise the first joined toggle is switched
            // on.
            if (toggles == null || toggles.Count == 0)
            {
                return;
            }
            foreach (var tg in toggles)
            {
                if (tg.IsOn)
                {

                    return;
                }
            }
            toggles[0].SetIsOn(true);
        }

        void Update()
        {
            // The listener added in Start clears the flag, so this fires on the next Update after
            // a change and then stops.
            if (isToggleGroupChanged)
            {
                onActiveToggleChanged.Invoke(GetActivedToggle());
            }
        }

        void onAddToggle(ToggleUI arg0)
        {
            isToggleGroupChanged = true;
        }
        ToggleUI GetActivedToggle()
        {
            if (toggles != null)
            {
                foreach (var tg in toggles)
                {
                    if (tg.IsOn)
                    {
                        return tg;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 内部接口：当toggle被设置为选中状态的时候，同步容器内其他提的状态(业务形式)
        /// </summary>
        public void SetActived(ToggleUI actived)
        {
            // SetIsOn below raises onValueChanged, which calls back here for the toggle turned on;
            // this flag stops that re-entry. For example, with A and B joined and B turning on,
            // SetActived(B) switches A off and leaves B on.
            if (isChecking)
            {
                return;
            }
            if (toggles == null || toggles.Count == 0)
            {
                return;
            }
            if (!toggles.Contains(actived))
            {
                return;
            }
            isChecking = true;
            foreach (var tg in toggles)
            {
                tg.SetIsOn(tg == actived);
            }
            isToggleGroupChanged = true;
            isChecking = false;
        }

        public void Init()
        {
            Group = new ToggleGroup();
        }


        /// <summary>
        /// 将toggle加入trggle容器
        /// </summary>
        public void Join(ToggleUI toggle)
        {
            // A toggle already in the list is ignored, so its value listener is added only once.
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
                toggle.onValueChanged.AddListener((enable) =>
                 {
                     if (enable)
                     {
                         SetActived(toggle);
                     }
                 });
                onToggleAdded.Invoke(toggle);
            }
        }
    }
}
