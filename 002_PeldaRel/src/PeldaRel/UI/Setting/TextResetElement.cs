/*
 * A text element with an optional link toggle and reset button. Start applies the serialized show,
 * interactable and linked flags through the public setters, which also keep the fields in step
 * with later calls, and then binds the click handlers. A link click updates the hover tip to match
 * the link button's selected state and passes that state to onLinkClick. A reset click only calls
 * onResetClick.
 */
using UnityEngine;
using UnityEngine.UI;
namespace PeldaRel.UI.Setting
{
    public class TextResetElement : TextElement
    {
        [SerializeField] SettingIconChangeButton link;
        [SerializeField] SettingIconButton reset;
        [SerializeField] TipsContent tipsContent;

        [SerializeField] bool showLink;
        [SerializeField] bool showReset;

        [SerializeField] bool canReset = false;
        [SerializeField] bool canLink = true;
        [SerializeField] bool linked = true;
        public System.Action<bool> onLinkClick;
        public System.Action onResetClick;

        protected override void Start()
        {
            base.Start();
            SetShowlink(showLink);
            SetLinkInteractable(canLink);
            SetLinked(linked);
            SetShowReset(showReset);
            SetResetInteractable(canReset);
            // The reset button starts unselected regardless of the inspector values.
            reset.isSelect = false;

            link.OnClick = OnLink;
            reset.OnClick = OnReset;
        }
        public void SetShowReset(bool value)
        {
            showReset = value;
            reset.gameObject.SetActive(value);
        }
        public void SetShowlink(bool value)
        {
            showLink = value;
            link.gameObject.SetActive(value);
        }
        public void SetResetInteractable(bool value)
        {
            canReset = value;
            reset.SetClickable(value);
        }
        public void SetLinkInteractable(bool value)
        {
            canLink = value;
            link.SetClickable(value);
        }
        public void SetLinked(bool value)
        {
            linked = value;
            link.SetSelected(linked);
        }
        void OnLink()
        {
            // The state is read from the button rather than from the linked field, which OnLink
            // does not update.
            bool value = link.selected;
            if (value == true)
            {
                print("锁");
                tipsContent.tips = "同时修改所有比例";
            }
            else
            {
                print("解锁");
                tipsContent.tips = "单独调整每个比例";
            }
            onLinkClick?.Invoke(value);
        }
        void OnReset()
        {
            print("重置");
            onResetClick?.Invoke();
        }
    }
}
