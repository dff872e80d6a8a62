/*
 * Provides a horizontal menu bar that builds its items from an IMenuProvider and tracks which item
 * is open. FixedUpdate polls the provider until its menu has entries, then GenMenu clones a hidden
 * EditorMenuLi template once per entry. Items report clicks and hovers through Click and Tell, and
 * onMenuStateChanged lets the subclass redraw. EditorMenuUI draws into a MenuListPanel and closes
 * it when the bar loses focus.
 */
using QualaDex.Menu;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 菜单ui组件
    /// </summary>
    public abstract class MenuUI : UIElement
    {
        IMenuProvider provider;

        /// <summary>
        /// Set once the menu is built and not cleared in this class, so the bar is generated at
        /// most once.
        /// </summary>
        bool isGen = false;
        /// <summary>
        /// Entry count at the last build. It starts at 0, so an empty or missing menu is not built.
        /// </summary>
        long genCode;
        protected EditorMenuLi prefab;

        protected EditorMenuLi currentActived;

        protected bool isFocused = false;

        private void FixedUpdate()
        {
            if (isGen)
            {
                return;
            }
            TestNeedGenMenu();
        }
        /// <summary>
        /// Each click toggles focus: the first opens the clicked menu, the next closes it, and the
        /// item becomes current either way.
        /// </summary>
        internal void Click(EditorMenuLi li)
        {
            if (isFocused)
            {
                isFocused = false;

            }
            else
            {
                isFocused = true;
            }

            Tell(li, true);
        }

        /// <summary>
        /// While focused, hovering an item switches the open menu to it. v false keeps the current
        /// item but still redraws.
        /// </summary>
        internal void Tell(EditorMenuLi li, bool v)
        {
            if (v) currentActived = li;
            onMenuStateChanged();
        }

        /// <summary>
        /// 菜单状态改变
        /// </summary>
        protected abstract void onMenuStateChanged();

        /// <summary>
        /// 测试是否需要生成菜单
        /// </summary>
        protected virtual void TestNeedGenMenu()
        {

            // E.g. the provider returns 3 entries: 3 differs from genCode 0, so the bar is built
            // and genCode becomes 3.
            if (menuIndex() != genCode)
            {
                GenMenu();
                genCode = menuIndex();
                isGen = true;
            }
        }
        /// <summary>
        /// 生成菜单
        /// </summary>
        private void GenMenu()
        {
            if (!prefab)
            {
                prefab = CreatePreab();
            }
            // Items sit left to right with 15 between them, and the final gap is left out of the
            // bar width. E.g. widths 40 and 60 give positions 0 and 55 and a width of 115.
            var tmenu = provider.GetMenu();
            var offset = 0f;
            foreach (var t in tmenu)
            {
                var t2 = Instantiate(prefab, transform);
                t2.Group = this;
                t2.name = t.name;
                t2.SetMenu(t);
                t2.Rect.anchoredPosition = Vector2.right * offset;
                offset += t2.Rect.rect.width;
                offset += 15;
                t2.gameObject.SetActive(true);
            }
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, offset - 15);
        }

        /// <summary>
        /// 创建菜单项预制体
        /// </summary>
        protected virtual EditorMenuLi CreatePreab()
        {
            // The template stays inactive under this bar; each clone is activated after SetMenu.
            var gameObject = new GameObject("menu li prefab");
            var trans = gameObject.transform;
            trans.SetParent(transform);
            RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(EvravelHelper.RawComponent<RectTransform>(gameObject));
            var li = EvravelHelper.RawComponent<EditorMenuLi>(gameObject);
            li.Init();
            li.gameObject.SetActive(false);
            return li;
        }

        /// <summary>
        /// 获取菜单项目总数
        /// </summary>
        /// <returns></returns>
        protected virtual long menuIndex()
        {
            // The provider is requested on each check until one is returned, then kept.
            if (provider == null)
            {
                provider = GetMenuProvide();
            }
            if (provider == null)
            {
                return 0;
            }
            long index = 0;
            var menu = provider.GetMenu();
            if (menu.Length != 0)
            {
                return menu.Length;
            }
            return index;
        }

        /// <summary>
        /// Drops focus on each MenuUI returned by FindObjectsOfType without redrawing it, and
        /// closes panels through MenuListPanel.CloseAll. Any exception goes to
        /// Program.HandleException.
        /// </summary>
        public static void CloseAll()
        {
            try
            {
                MenuUI[] uIs = FindObjectsOfType<MenuUI>();
                if (uIs != null)
                    foreach (var m in uIs)
                    {
                        m.isFocused = false;
                    }
                MenuListPanel.CloseAll();

            }
            catch (System.Exception e)
            {
                Program.HandleException(e);
            }
        }

        /// <summary>
        /// 获取菜单提供者
        /// </summary>
        /// <returns></returns>
        protected abstract IMenuProvider GetMenuProvide();
    }

    /// <summary>
    /// 编辑器菜单
    /// </summary>
    public class EditorMenuUI : MenuUI
    {
        internal MenuListPanel Panel;

        /// <summary>
        /// 检查ui交互状态控制大型菜单ui
        /// </summary>
        private void Update()
        {
            // If the panel was hidden elsewhere, clearing focus here makes the next click open a
            // menu instead of toggling to closed.
            if (isFocused && !Panel.gameObject.activeInHierarchy)
            {
                isFocused = false;
            }
        }
        protected override IMenuProvider GetMenuProvide()
        {
            return PeldaRelEditor.Editor?.Menu;
        }

        /// <summary>
        /// When unfocused it draws no menu; when focused it draws the current item's menu.
        /// </summary>
        protected override void onMenuStateChanged()
        {
            if (!isFocused)
            {
                Panel.DrawMenu(null);
                return;
            }
            Panel.DrawMenu(currentActived);
        }
    }
}
