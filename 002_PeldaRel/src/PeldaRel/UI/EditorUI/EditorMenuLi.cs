/*
 * Implements one clickable label in a menu bar. MenuUI.GenMenu clones a template of this
 * component, sets Group and calls SetMenu, which fills in the text and sizes the rect to the text.
 * A pointer press, or Left Alt plus the item's trigger letter, goes to Group.Click. Highlight
 * changes go to Group.Tell, so the owning MenuUI decides which menu is open. DrawState recolours
 * the text for the idle, highlighted and pressed states.
 */
using QualaDex.Menu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 菜单栏
    /// </summary>
    public class EditorMenuLi : Interactable
    {
        [SerializeField]
        Text
            txtComponent;

        /// <summary>
        /// Placeholders until Start assigns the colours that DrawState reads.
        /// </summary>
        Color overBgColor = Color.white, noneBgColor = Color.white, downBgColor = Color.white;

        /// <summary>
        /// 所属的菜单
        /// </summary>
        public MenuUI Group;

        /// <summary>
        /// Set by SetMenu; Update ignores the shortcut while this is null.
        /// </summary>
        public MenuItem MenuData;

        protected override void Start()
        {

            // Both listeners react to the same state change: one recolours the text, the other
            // reports hover to the owning menu.
            onGraphicStateChanged.AddListener(DrawState);
            onGraphicStateChanged.AddListener(onCursorStateChange);

            var t = ResMgr.GenericColors;
            // Byte channel values divided by 255 give Unity's 0 to 1 colour range; the hover and
            // pressed states share this colour.
            overBgColor = new Color(0x04, 0x96, 0xff, 0xFF) / 255f;
            noneBgColor = t["文本图标"];
            downBgColor = new Color(0x04, 0x96, 0xff, 0xFF) / 255f;
            // Paints the idle colour once, since no state event has fired yet.
            DrawState(GraphicState.None);
        }
        private void Update()
        {
            if (MenuData == null) return;
            if (MenuData.Trigger == MenuKey.None)
                return;
            // Only Left Alt counts, and the trigger key must go down in this frame while it is
            // held, e.g. Left Alt plus F for MenuKey.f.
            var alt = Input.GetKey(KeyCode.LeftAlt);
            var btn = GetCode(MenuData.Trigger);
            if (alt && Input.GetKeyDown(btn))
            {
                onPointerDown();
            }
        }

        /// <summary>
        /// Maps each letter member of MenuKey to the matching KeyCode; None and any unlisted value
        /// give KeyCode.None.
        /// </summary>
        private KeyCode GetCode(MenuKey trigger)
        {
            switch (trigger)
            {
                case MenuKey.None:
                    return KeyCode.None;
                case MenuKey.q:
                    return KeyCode.Q;
                case MenuKey.w:
                    return KeyCode.W;
                case MenuKey.e:
                    return KeyCode.E;
                case MenuKey.r:
                    return KeyCode.R;
                case MenuKey.t:
                    return KeyCode.T;
                case MenuKey.y:
                    return KeyCode.Y;
                case MenuKey.u:
                    return KeyCode.U;
                case MenuKey.i:
                    return KeyCode.I;
                case MenuKey.o:
                    return KeyCode.O;
                case MenuKey.p:
                    return KeyCode.P;
                case MenuKey.a:
                    return KeyCode.A;
                case MenuKey.s:
                    return KeyCode.S;
                case MenuKey.d:
                    return KeyCode.D;
                case MenuKey.f:
                    return KeyCode.F;
                case MenuKey.g:
                    return KeyCode.G;
                case MenuKey.h:
                    return KeyCode.H;
                case MenuKey.j:
                    return KeyCode.J;
                case MenuKey.k:
                    return KeyCode.K;
                case MenuKey.l:
                    return KeyCode.L;
                case MenuKey.z:
                    return KeyCode.Z;
                case MenuKey.x:
                    return KeyCode.X;
                case MenuKey.c:
                    return KeyCode.C;
                case MenuKey.v:
                    return KeyCode.V;
                case MenuKey.b:
                    return KeyCode.B;
                case MenuKey.n:
                    return KeyCode.N;
                case MenuKey.m:
                    return KeyCode.M;
            }
            return KeyCode.None;

        }

        /// <summary>
        /// Clicks and keyboard shortcuts both end here, so the owning MenuUI toggles its focus the
        /// same way for either.
        /// </summary>
        protected override void onPointerDown()
        {
            Group.Click(this);
        }
        /// <summary>
        /// Reports whether the new state includes the Highlighted flag. True makes this item the
        /// group's current item; false only asks the group to redraw.
        /// </summary>
        void onCursorStateChange(GraphicState cursorState)
        {
            Group.Tell(this, cursorState.HasFlag(GraphicState.Highlighted));
        }
        /// <summary>
        /// Adds and configures a centred white Text only when none is assigned, so calling it again
        /// keeps the existing component.
        /// </summary>
        public void Init()
        {
            if (!txtComponent)
            {
                txtComponent = EvravelHelper.RawComponent<Text>(gameObject);

                RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(txtComponent);
                txtComponent.alignByGeometry = true;
                txtComponent.alignment = TextAnchor.MiddleCenter;
                txtComponent.color = Color.white;
                txtComponent.raycastTarget = true;
            }
        }
        /// <summary>
        /// Requires txtComponent to be set. The label is the menu name plus the trigger in
        /// brackets, e.g. name Edit with trigger e gives "Edit (e)". The rect is anchored at left
        /// middle, with the text's preferred width and a height of 18. MenuUI.GenMenu reads that
        /// width to place the next item.
        /// </summary>
        internal void SetMenu(MenuItem m)
        {
            MenuData = m;
            txtComponent.text = m.name;
            if (m.Trigger != MenuKey.None)
            {
                txtComponent.text += string.Format(" ({0})", m.Trigger);
            }
            var w = txtComponent.preferredWidth;

            Rect.anchorMin = Rect.anchorMax = Rect.pivot = new Vector2(0, 0.5f);
            Rect.sizeDelta = new Vector2(w, 18);
        }


        void DrawState(GraphicState state)
        {
            // Does nothing until a Text exists. States other than the three below keep the current
            // colour.
            if (!txtComponent) return;
            switch (state)
            {
                case GraphicState.None:
                    txtComponent.color = noneBgColor;
                    break;

                case GraphicState.Highlighted:
                    txtComponent.color = overBgColor;
                    break;
                case GraphicState.Highlighted2Pressed:
                    txtComponent.color = downBgColor;
                    break;
            }
        }
    }
}
