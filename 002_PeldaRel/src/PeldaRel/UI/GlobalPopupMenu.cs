/*
 * Builds and drives the shared right-click popup menu. GlobalPopupMenu creates the
 * GlobalPopupMenuUI element, which builds one item template in code and an object pool from it.
 * drawMenu returns any shown items to the pool and sorts the new data by sortIndex. It then stacks
 * one pooled item per entry down a caret, sizes the panel to fit, places it beside the mouse and
 * shows it. Any mouse press outside the menu closes it. CreatePrefab must run before Start and
 * before any draw, because both use the template and the pool it creates.
 */
using QualaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evravel.AnimizRest;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI {
    public class GlobalPopupMenuUI : Interactable {
        /// <summary>
        /// Null until CreatePrefab runs. DrawAnItem pops from it, so drawing before then fails.
        /// </summary>
        private ObjectPool<GlobalPopupMenuItem> pool;
        private GlobalPopupMenuItem prefab;

        /// <summary>
        /// Items taken from the pool for the current menu. Clear pushes every one back and empties
        /// the list.
        /// </summary>
        private List<GlobalPopupMenuItem> alreadyDisplay = new List<GlobalPopupMenuItem>();
        /// <summary>
        /// Static, so the canvas lookup in ReComputePanelPosition is done once and then shared by
        /// every menu instance.
        /// </summary>
        private static Canvas parent;
        protected override void Start() {

            // The template is a child of the menu, so it is hidden here to keep it from showing as
            // an extra row. This line needs CreatePrefab to have run already.
            this.prefab.gameObject.SetActive(false);
            this.Close();
        }
        void Update() {
            if(UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1)) {
                // A press on input 0 or 1 closes the menu only when the pointer is not inside it,
                // so clicks on the menu's own items still reach their buttons.
                if (!this.GraphicState.HasFlag(GraphicState.Enter)) {
                    this.Close();
                }
            }
        }
        internal void Close() {
            this.close();
        }
        private void close() {
            this.Clear();
            this.gameObject.SetActive(false);
        }
        private void Clear() {
            for(var i = 0; i < this.alreadyDisplay.Count; i++) {
                this.pool.Push(this.alreadyDisplay[i]);
            }
            this.alreadyDisplay.Clear();
        }
        public void DrawMenu(IEnumerable<popupmenudata> menus) {
            this.drawMenu(menus);
        }
        public void DrawMenu(popupmenudata[] menus, bool recomputeposition = true) {
            this.drawMenu(menus,recomputeposition);
        }

        /// <summary>
        /// When the data is empty, an error is logged and the method returns after Clear. The old
        /// items are gone, but the menu's active state is left as it was.
        /// </summary>
        public void drawMenu(IEnumerable<popupmenudata> menus, bool recomputeposition = true) {
            this.Clear();
            List<popupmenudata> items = new List<popupmenudata>(menus);
            if(items.Count == 0) {
                EvravelDebug.LogError("没有可以使用的弹出菜单数据");
                return; 
            }
            // List.Sort is not stable, so entries that share a sortIndex may come out in any
            // order.
            items.Sort((a, b) => {
                return a.sortIndex.CompareTo(b.sortIndex);
            });
            //计算出一个菜单的头部位置
            var headcaretPtr = Vector2.zero;

            // The caret starts 5 units right of and 8 units below the top-left corner. y grows
            // more negative going down.
            headcaretPtr += new Vector2(5, -5 + -3);
            for(int i = 0; i < items.Count; i++) {
                this.DrawAnItem(items[i], ref headcaretPtr);
            }
            // Moving the menu to the last sibling makes it draw above the other children of its
            // parent.
            this.transform.SetAsLastSibling();
            var menu = (this.transform as RectTransform);
            var rect = menu.sizeDelta;
            // The caret's final y sets the height, plus 3 units of bottom padding. For example,
            // two 24-high rows run the caret from -8 to -32, then -37 after the gap, then -61 and
            // -66. That gives a height of 66 + 3 = 69.
            var h = 0 - (int)headcaretPtr.y + 3;
            rect.y = h;
            menu.sizeDelta = rect; 
            if (recomputeposition) {
                this.ReComputePanelPosition(menu, rect);
            }
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Takes an item from the pool, shows it and records it for Clear. It then binds the data
        /// and places the item at the caret, which SetPosition moves down by the item's height. The
        /// extra 5 units leave a gap before the next row.
        /// </summary>
        private void DrawAnItem(popupmenudata mi, ref Vector2 caret) {
            var item = this.pool.Pop();
            item.Prepare();
            this.alreadyDisplay.Add(item);
            item.SetItem(mi);
            item.SetPosition(ref caret);
            caret += 5 * Vector2.down;
            item.name = mi.txt;
        }

        /// <summary>
        /// Puts the menu beside the cursor. The cursor position is scaled to canvas units, then
        /// shifted by half the menu size so the menu's center sits beside the pointer. That shift
        /// is flipped to the left when the menu would come within 50 units of the right edge, and
        /// flipped down when it would pass the top. Subtracting half the canvas size moves the
        /// origin to the canvas center. For example, on a 1920-wide canvas a 170-wide menu at mouse
        /// x 1800 gives 1800 + 170 &gt; 1870, so x = 1800 - 85 - 960 = 755.
        /// </summary>
        private void ReComputePanelPosition(RectTransform rect,Vector2 size) {
            if (!parent) {
                parent = this.GetComponentInParent<Canvas>();
            }
            var parentCanvas = (parent.transform as RectTransform);
            Vector2 inputPosition = Input.mousePosition;
            inputPosition = VisionHelper.ZoomFromScreenResolution(parent, inputPosition);

            var prevOffset = rect.sizeDelta / 2f;
                //计算右边界偏移量
            if(inputPosition.x + size.x > parentCanvas.rect.width - 50) {
                prevOffset.x *= -1;
            }
            if(inputPosition.y + size.y > parentCanvas.rect.height) {
                prevOffset.y *= -1;
            }
            //计算能放下的坐标情况
            //计算的方式会简单一些，由中心向四角去偏移
            var finalPoint = inputPosition + prevOffset  - new Vector2(parentCanvas.rect.width / 2f,parentCanvas.rect.height / 2f);
            // These two checks move the menu vertically when its top or bottom edge would pass the
            // canvas.
            if(finalPoint.y + rect.sizeDelta.y / 2 > parentCanvas.rect.height / 2) {
                finalPoint.y = parentCanvas.rect.height - 10 - rect.sizeDelta.y / 2;
            }
            if(finalPoint.y - rect.sizeDelta.y / 2 < - parentCanvas.rect.height / 2) {
                finalPoint.y = rect.sizeDelta.y / 2 + 10;
            }
            //更新位置
            rect.anchoredPosition = finalPoint;
        }

        /// <summary>
        /// Builds the row template. The root has an Image and a Button. A text child stretches over
        /// the root with a 26-unit left inset. A 12 by 12 icon child sits 5 units from the left
        /// edge and is centered vertically. The root is 160 by 24 and anchored at the top-left. The
        /// pool is created last, from the finished template.
        /// </summary>
        internal void CreatePrefab() {
            //创建一个文本元件，创建一个Icon元件，添加一个图像组件
            var prefabbase = this.CreateBlank(this.transform);
            var _ = prefabbase.gameObject.AddComponent<Image>();
            var btn = prefabbase.gameObject.RawComponent<Button>();
            this.InitButtonStyle(btn);

            var textParent = this.CreateBlank(prefabbase);


            textParent.pivot = textParent.anchorMin = Vector2.zero;
            textParent.anchorMax = Vector2.one;
            // The 26-unit inset is the icon's 5-unit offset plus its 12-unit width plus a 9-unit
            // gap, so text never overlaps the icon.
            textParent.offsetMin = Vector2.right * 26;
            textParent.offsetMax = Vector2.zero;
            var textComponent = textParent.RawComponent<Text>();
            textComponent.SetAsDefaultValue();
            textComponent.color = Color.white;
            textComponent.alignByGeometry = true;
            textComponent.alignment = TextAnchor.MiddleLeft;

            var iconparent = this.CreateBlank(prefabbase);
            iconparent.pivot = new Vector2(0, 0.5f);
            iconparent.anchorMax= iconparent.anchorMin = new Vector2(0,0.5f);
            iconparent.anchoredPosition = Vector2.right * 5;
            var iconImage = iconparent.gameObject.AddComponent<Image>();
            iconparent.sizeDelta = new Vector2(12, 12); ;

            var group = prefabbase;
            // The pivot and anchors are at the top-left, so the caret's anchoredPosition values
            // measure from the menu's top-left corner.
            group.pivot = group.anchorMax = group.anchorMin = Vector2.up;
            group.sizeDelta = new Vector2(160, 24);
            group.anchoredPosition = Vector2.zero;
            this.prefab = prefabbase.gameObject.AddComponent<GlobalPopupMenuItem>();
            this.prefab.setOrigin(btn, iconImage,textComponent);
            // The width of 170 is the 160-wide row plus 5 units on each side. The height of 20 is
            // replaced by drawMenu on every draw.
            base.Rect.sizeDelta = new Vector2(170, 20);
            this.pool = ObjectPool<GlobalPopupMenuItem>.Create(this.prefab,this.transform);
        }

        /// <summary>
        /// Each button state takes its color from GenericColors under a fixed key, so all five keys
        /// need entries there.
        /// </summary>
        private void InitButtonStyle(Button btn) {
            ColorBlock block = btn.colors;
            var colors = ResMgr.GenericColors;
            block.normalColor= colors["右键菜单_正常"];
            block.pressedColor= colors["右键菜单_按下"];
            block.selectedColor= colors["右键菜单_选中"];
            block.highlightedColor= colors["右键菜单_高亮"];
            block.disabledColor= colors["右键菜单_取消激活"];
            btn.colors = block;
        }

        /// <summary>
        /// Creates an empty object under the given parent and returns its RectTransform, reset to
        /// default values.
        /// </summary>
        private RectTransform CreateBlank(Transform parent) {
            var gameobject = new GameObject();
            gameobject.transform.SetParent(parent);
            var r = gameobject.RawComponent<RectTransform>();
            r.SetAsDefaultValue();
            return r;
        }
    }

    public class GlobalPopupMenu : UGUILayout {
        public GlobalPopupMenuUI ActivedMenu;
        public GlobalPopupMenu():base("弹出菜单") {
            var colors = ResMgr.GenericColors;
            // Adds two background layers, a fill and a frame, each with its own color key and
            // sprite name.
            this.AddCustomOptions(UGUILayoutOptions.Background(colors["右键菜单_背景"],"BackGround_Rect_6"),
                                  UGUILayoutOptions.Background(colors["右键菜单_背景框"],"BackGround_RectBox_6"));
        }

        protected override IEnumerator CreateElements() {
            // The prefab is built straight after the element is created, because the element's
            // Start hides the prefab and so needs it to exist.
            this.Element = this.ActivedMenu = this.CreateBlankInstance<GlobalPopupMenuUI>();
            this.ActivedMenu.CreatePrefab();
            this.UpdateGUIOptions();
            yield return NOD();
        }
    }
}
