/*
 * Fills a popup with the rows of a menu, grouped and split by thin lines. DrawMenu and
 * DrawHomeMenu both hide the panel when there is no menu data. Otherwise they make sure a row pool
 * exists, return the previous rows to it, lay the new rows out top to bottom and align the panel
 * under the item that opened it. The two differ only in where the pool comes from, and whichever
 * runs first decides it, since both skip creation once pool is set. CloseAll hides every panel it
 * finds.
 */
using Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI.Common;
using QualaDex.Menu;

namespace PeldaRel.UI.EditorUI
{
    public class MenuListPanel : PopupBlockUI
    {
        /// <summary>
        /// Created on the first draw; rows return here in Clear rather than being destroyed.
        /// </summary>
        private ObjectPool<MenuItemUI> pool;
        private List<MenuItemUI> alreadyDisplayed = new List<MenuItemUI>();
        /// <summary>
        /// Separator lines are not pooled; they are destroyed and rebuilt on every draw.
        /// </summary>
        private List<Image> lines = new List<Image>();
        /// <summary>
        /// Row height and the vertical gap added after each row, in pixels.
        /// </summary>
        public float LiHeight = 32;
        public float Spacing = 5;
        internal void DrawMenu(EditorMenuLi clc)
        {
            if (clc == null || clc.MenuData == null)
            {
                SetVisible(false);
                return;
            }
            SetVisible(true);
            EnsurePrefabPool();
            // Must come after the pool exists, since Clear pushes rows back into it.
            Clear();
            UpdateMenus(clc.MenuData);
            UpdatePanelTransform(clc.Rect);
        }
        internal void DrawHomeMenu(EditorMenuLi homeMenuLi)
        {
            if (homeMenuLi == null || homeMenuLi.MenuData == null)
            {
                SetVisible(false);
                return;
            }
            SetVisible(true);
            EnsureHomeMenuPrefabPool();
            Clear();
            UpdateMenus(homeMenuLi.MenuData);
            UpdatePanelTransform(homeMenuLi.Rect);
        }
        /// <summary>
        /// 清除菜单元素
        /// </summary>
        private void Clear()
        {
            foreach (var item in alreadyDisplayed)
            {
                pool.Push(item);
            }
            alreadyDisplayed.Clear();
            foreach (var item in lines)
            {
                GameObject.Destroy(item.gameObject);
            }
            lines.Clear();
        }
        /// <summary>
        /// 更新面板和UI的对齐位置
        /// </summary>
        /// <param name="rect">UI的RectTransform</param>
        private void UpdatePanelTransform(RectTransform rect)
        {
            float uiX = rect.anchoredPosition.x;
            // Only x follows the opening item; y is fixed 5 px down.
            this.Rect.anchoredPosition = new Vector2(uiX, -5);

        }
        /// <summary>
        /// 更新菜单元素
        /// </summary>
        /// <param name="menuData">菜单数据</param>
        private void UpdateMenus(MenuItem menuData)
        {
            var len = menuData.Menu.Length;
            var caret = Vector2.zero;
            // The caret starts at (-10, 10); SetPosition negates it, so the first row lands 10 px
            // in and 10 px down.
            caret -= new Vector2(10, -10);
            for (int col = 0; col < len; col++)
            {
                // A line is drawn after every group but the last.
                DrawGroup(menuData.Menu[col], ref caret, col + 1 < len);
            }
            int width = 220;
            // The final caret y is the total height. For example, two groups of two rows go 10 →
            // 47 → 84, then the line at 84 adds 6 → 90, then 127 → 164, so the panel is 220 × 164.
            float height = caret.y;
            this.Rect.sizeDelta = new Vector2(width, height);
        }
        /// <summary>
        /// 绘制子菜单组
        /// </summary>
        /// <param name="ms">子菜单组数据</param>
        /// <param name="caret">位置</param>
        /// <param name="hasNext">是否显示横线</param>
        private void DrawGroup(QualaDex.Menu.MenuLi[] ms, ref Vector2 caret, bool hasNext)
        {
            // Null or empty groups add no rows and no line, so they take no space.
            if (ms == null || ms.Length == 0)
            {
                return;
            }
            var len = ms.Length;
            for (int li = 0; li < len; li++)
            {
                var curLi = ms[li];
                var liElement = this.pool.Pop();
                liElement.Set(curLi);
                liElement.SetPosition(caret, LiHeight);
                // Each row advances the caret by Spacing + LiHeight, 37 px with the defaults.
                caret.y += Spacing;
                caret.y += LiHeight;
                alreadyDisplayed.Add(liElement);
            }
            if (hasNext)
            {
                var line = CreateLineImage();
                // The 1 px line sits at the current caret; the caret then moves past the gap plus
                // the line.
                line.rectTransform.anchoredPosition = new Vector2(10, -caret.y);
                lines.Add(line);
                caret.y += this.Spacing + 1;
            }
        }
        /// <summary>
        /// 确保菜单元素已经可用
        /// </summary>
        private void EnsurePrefabPool()
        {
            // Template row: it stretches across the top of the panel with 10 px side insets, is
            // LiHeight tall, is built by InitPrefab and is kept inactive.
            if (pool == null)
            {
                var prefabGo = new GameObject();
                prefabGo.name = "MenuItem (prefab)";
                prefabGo.transform.SetParent(this.transform);
                var rect = prefabGo.transform.RawComponent<RectTransform>();
                rect.SetAsDefaultValue();
                rect.localScale = Vector3.one;
                rect.localRotation = Quaternion.identity;
                rect.anchorMin = Vector2.up;
                rect.anchorMax = Vector2.one;
                rect.pivot = Vector2.up;
                rect.offsetMin = Vector2.right * 10;
                rect.offsetMax = Vector2.left * 10;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LiHeight);

                var menuItem = prefabGo.AddComponent<MenuItemUI>();
                MenuItemUI.InitPrefab(menuItem);
                menuItem.gameObject.SetActive(false);

                // Registers the template with the editor and takes the editor's pool for
                // MenuItemUI.
                PeldaRelEditor.Editor.ObjectPool_init(menuItem);
                pool = PeldaRelEditor.Editor.GetObjectPool<MenuItemUI>();
            }
        }
        /// <summary>
        /// 确保菜单元素已经可用
        /// </summary>
        private void EnsureHomeMenuPrefabPool()
        {
            if (pool == null)
            {
                var prefabGo = new GameObject();
                prefabGo.name = "MenuItem (prefab)";
                prefabGo.transform.SetParent(this.transform);
                var rect = prefabGo.transform.RawComponent<RectTransform>();
                rect.SetAsDefaultValue();
                rect.localScale = Vector3.one;
                rect.localRotation = Quaternion.identity;
                rect.anchorMin = Vector2.up;
                rect.anchorMax = Vector2.one;
                rect.pivot = Vector2.up;
                rect.offsetMin = Vector2.right * 10;
                rect.offsetMax = Vector2.left * 10;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LiHeight);

                var menuItem = prefabGo.AddComponent<MenuItemUI>();
                MenuItemUI.InitPrefab(menuItem);
                menuItem.gameObject.SetActive(false);
                // The home menu keeps a local pool made directly from the template.
                pool = ObjectPool<MenuItemUI>.Create(menuItem, null);
            }
        }
        /// <summary>
        /// 获取一条线
        /// </summary>
        private Image CreateLineImage()
        {
            var prefabGo = new GameObject();
            prefabGo.name = "----------x--------";
            prefabGo.transform.SetParent(this.transform);
            var rect = prefabGo.transform.RawComponent<RectTransform>();
            rect.SetAsDefaultValue();
            rect.localScale = Vector3.one;
            rect.localRotation = Quaternion.identity;
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.up;
            // Line width is the panel's current width less 20, matching the 10 px inset on each
            // side.
            rect.sizeDelta = new Vector2(this.Rect.rect.width - 20, 1);
            var img = prefabGo.AddComponent<Image>();
            img.color = new Color(0.21f, 0.21f, 0.21f);
            return img;
        }
        /// <summary>
        /// 关闭所有菜单
        /// </summary>
        public static void CloseAll()
        {
            try
            {
                // Finds active panels in the loaded scenes; any exception goes to
                // Program.HandleException instead of escaping.
                MenuListPanel[] list = UnityEngine.Object.FindObjectsOfType<MenuListPanel>();
                if (list != null)
                {
                    foreach (var menuListPanel in list)
                    {
                        menuListPanel.SetVisible(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleException(ex);
            }
        }
    }
}
