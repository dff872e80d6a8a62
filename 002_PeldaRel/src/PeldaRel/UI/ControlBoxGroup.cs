/*
 * Supplies a window control box whose minimize, windowed, maximize and close buttons drive the
 * window manager taken at construction. checkMe builds the box only while Element is still null,
 * wiring each of its four callbacks to the matching IWindowManager call.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    class ControlBoxGroup : UGUIElement
    {
        PeldaRel.UI.UIAlias.UGUIControlBox m_Element;
        IWindowManager win;
        public ControlBoxGroup() : base()
        {
            // The manager is read once here, so every button acts on the manager present when this
            // group was created.
            win = AM3D.program.WmdMgr;
        }

        protected override IEnumerator checkMe()
        {
            if (Element == null)
            {
                m_Element = UIMgr.Load<PeldaRel.UI.UIAlias.UGUIControlBox>(Parent.Rect);
                m_Element.Minimal = minimalWindow;
                m_Element.Windowed = windowedWindow;
                m_Element.Maxsize = maxmalWindow;
                m_Element.Close = closeWindow;
                Element = m_Element;
            }
            yield return null;
        }

        void closeWindow()
        {
            win.Close();
        }

        void maxmalWindow()
        {
            win.MaxSize();
        }

        void windowedWindow()
        {
            win.FlexSize();
        }

        void minimalWindow()
        {
            win.Minisize();
        }
    }
}
