/*
 * Shows one character dialog as a clickable icon row. SetData loads the dialog's sprite and
 * renames the object. A pointer press raises onDialogWasChose for whoever listens. Graphic state
 * changes cross-fade the row's own Image between the tints that Start sets up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI
{
    public class DialogSelectedEvents : UnityEngine.Events.UnityEvent<CharacterDialog>
    {

    }
    class DialogContentPopupItem : Interactable
    {
        ButtonColorBlock colors = ButtonColorBlock.Default;
        [HideInInspector]
        public UnityEngine.Events.UnityEvent onDialogWasChose = new UnityEngine.Events.UnityEvent();

        [SerializeField]
        internal Image iconImage;
        [SerializeField]
        private Image selectedRect;

        private Image maingraphic;

        protected override void Start()
        {
            // Start replaces the default block, so the tints used by graphicStateChanged are these
            // fixed white and light grey values.
            colors = new ButtonColorBlock
            {
                Normal = Color.white,
                Actived = new Color(0.9f, 0.9f, 0.9f, 1f),
                Hovered = new Color(0.95f, 0.95f, 0.95f, 1f)
            };
            // A missing selectedRect only logs a warning and does not stop the rest of the setup.
            if (!selectedRect)
            {
                EvravelDebug.TipsWarning("Select rect is null on " + name);
            }
            maingraphic = gameObject.GetComponent<Image>();
            onGraphicStateChanged.AddListener(graphicStateChanged);
        }

        protected override void onPointerDown()
        {
            onDialogWasChose?.Invoke();
        }

        private void graphicStateChanged(GraphicState arg)
        {
            // Hovered and HoverPressed fade to the slightly darker Actived tint, and Normal,
            // Disabled and Pressed fade to Normal. Any other value returns without touching the
            // color. Each fade takes 0.125 s, ignores time scale and leaves alpha alone.
            switch (arg)
            {
                default:
                    return;

                case GraphicState.Normal:
                    maingraphic.CrossFadeColor(colors.Normal, 0.125f, true, false);
                    break;

                case GraphicState.Hovered:
                    maingraphic.CrossFadeColor(colors.Actived, 0.125f, true, false);
                    break;
                case GraphicState.HoverPressed:
                    maingraphic.CrossFadeColor(colors.Actived, 0.125f, true, false);
                    break;
                case GraphicState.Disabled:
                    maingraphic.CrossFadeColor(colors.Normal, 0.125f, true, false);
                    break;
                case GraphicState.Pressed:
                    maingraphic.CrossFadeColor(colors.Normal, 0.125f, true, false);
                    break;
            }
        }

        internal void SetData(CharacterDialog dialog)
        {
            // The sprite name is a fixed prefix plus dialog.name. When no sprite is found, the
            // icon's sprite becomes null and native sizing is skipped.
            string sprName = "_t_sp_dialog_" + dialog.name;
            Sprite spr = ResMgr.Builtin.Load<Sprite>(sprName);
            this.iconImage.sprite = spr;
            if (spr != null)
            {
                iconImage.SetNativeSize();
            }

            // Renaming happens after the lookup, so the object name matches the dialog now shown.
            name = dialog.name;
        }
    }
}
