/*
 * Shows an add button on a timeline row when the row's timeline is an AddableBehaviour, and keeps
 * that button lined up with the behaviour's time. React switches between visible and hidden.
 * setVisible recreates the button only when its prefab name changes, and falls back to the default
 * prefab if a custom one fails to load. While visible, FixedUpdate sets the button's x to
 * (behaviour time − represented start) × Time2Pixels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.EditorUI
{
    internal class TimelineClipViewAddableComponent : RectMonoBehaviour
    {
        const string defaultButtonPrefab = "TimelineUI/timeline_add_clip_button";

        AddableBehaviour behaviour;
        AddableCustom custom;
        Button addbutton;
        bool isVisible;
        RectTransform targetAnchor;
        Timelines.TimelineSystem sys;

        void FixedUpdate()
        {
            // Hiding only stops these position updates; this component does not destroy or
            // deactivate the button.
            if (!isVisible) return;

            if (targetAnchor && sys != null)
                targetAnchor.anchoredPosition =
                    Vector2.right * sys.Time2Pixels * (behaviour.Time - sys.RepresentStart);
        }


        void setInvisible()
        {
            isVisible = false;
        }

        void setVisible()
        {
            if (sys == null)
                sys = PeldaRelEditor.Editor.TimelineSystem;
            isVisible = true;
            // A custom behaviour overrides both the prefab path and the tint; otherwise the
            // default prefab and white are used.
            var buttonName = defaultButtonPrefab;
            var buttonColor = Color.white;
            // 按钮需要显示
            if (custom != null)
            {
                buttonName = custom.CustomPrefab;
                buttonColor = custom.CustomColor;
            }

            // 按钮的类型发生变化,或者空了
            if (addbutton == null || addbutton.name != buttonName)
            {
                if (addbutton?.gameObject)
                    Destroy(addbutton.gameObject);

                var prefab = ResMgr.Load<Button>(buttonName);
                if (prefab == null)
                {
                    buttonName = defaultButtonPrefab;
                    prefab = ResMgr.Load<Button>(buttonName);
                }

                addbutton = Instantiate(prefab, transform);
                // The button's name stores the prefab path it was made from, which is how a change
                // of custom prefab is detected on the next setVisible.
                addbutton.name = buttonName;
                addbutton.onClick.AddListener(addButtonClicked);
                targetAnchor = addbutton.transform as RectTransform;
            }

            if (addbutton.targetGraphic != null)
                addbutton.targetGraphic.color = buttonColor;
        }

        void addButtonClicked()
        {
            if (behaviour != null)
                Program.SafeRun(behaviour.AddButtonClick, "安全运行的时候发生了错误");
        }

        #region 更新反映

        public void React(AddableBehaviour behaviour)
        {
            if (behaviour != null)
            {
                this.behaviour = behaviour;
                custom = behaviour as AddableCustom;
                setVisible();
                return;
            }

            this.behaviour = null;
            custom = null;
            setInvisible();
        }
        
        #endregion
    }
}
