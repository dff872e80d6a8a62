/*
 * Shows a resource category as a toggle and builds its UI element lazily the first time the toggle
 * is checked. If the editor's object pool has no ResourceCategoryUI yet, checkMe creates a
 * prototype under the parent rect and seeds the pool with it. It waits one frame, then pops an
 * instance from the pool and renders this toggle into it.
 */
using System.Collections;
using Evravel.AnimizRest;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 素材信息-分类(有点击选择状态)
    /// </summary>
    public class ResourceCategory : UnityGUIFramework.Essential.Toggle
    {
        /// <summary>
        /// The pooled UI popped in checkMe; it is also stored as Element.
        /// </summary>
        private ResourceCategoryUI COM;

        public ResourceCategory(CategoryInfo item)
            : base(item.name)
        {
        }

        public ResourceCategory(string name, params UGUILayoutOption[] opts) : base(name, opts)
        {
        }

        protected override IEnumerator checkMe()
        {
            /* 如果之前操作中未初始化则创建目标对象 */
            if (Element == null)
            {
                // The prototype is built only once, because later toggles find the pool already
                // initialised.
                if (!Editor.ObjectPool_Contains<ResourceCategoryUI>())
                {
                    /* 创建原型节点 */
                    var prefab = new GameObject("CategoryUI-Prefab");
                    prefab.transform.SetParent(Parent.Rect);

                    var prect = prefab.AddComponent<RectTransform>(); 
                    prect.SetAsDefaultValue();
                    var cui = prect.gameObject.AddComponent<ResourceCategoryUI>();

                    Editor.ObjectPool_init(cui);

                    // Waits one frame after seeding the pool and before popping from it.
                    yield return null;
                }

                /* 对象池弹出 */
                var pool = Editor.GetObjectPool<ResourceCategoryUI>();
                // This runs only while Element is null, so a later check reuses the same pooled
                // instance.
                Element = COM = pool.Pop();

                /* 渲染 */
                COM.Renew(this);
            }
        }
    }
}
