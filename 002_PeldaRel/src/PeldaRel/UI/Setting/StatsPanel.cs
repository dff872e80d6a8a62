/*
 * A scrollable properties panel that draws each property of an IPropertiesProvider as a pooled
 * BaseItem, stacking the items vertically. On Start it registers one template and one empty pool
 * per property type name: first a few explicit pairs, then every concrete BaseItemAuto subclass in
 * the assembly, keyed by the single generic argument of its base type. DrawPropertys returns the
 * shown items to their pools and then, for each property, takes a pooled item or clones a
 * template, binds the data and places it below the previous item. Finally it sizes the content to
 * the total height. Scrolling works like the scrollbar panel, but here the bar re-syncs only when
 * the panel height changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.UI.TTS;
using PeldaRel.UI;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using PeldaRel.Datas;
using UnityGUIFramework.Core;
using PeldaRel.Timelines.Data;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/StatsPanel")]
    public class StatsPanel : InteracScrollTable
    {

        [SerializeField]
        private RectTransform prefab, content;
        [SerializeField]
        private Scrollbar scrollbar;

        /// <summary>
        /// Keyed by property type name, this holds hidden items ready for reuse; a key being
        /// present is what makes a type drawable.
        /// </summary>
        private Dictionary<string, Stack<BaseItem>> pool = new();
        /// <summary>
        /// This holds one template per type name, loaded under the prefab transform and cloned into
        /// content whenever the pool for that type is empty.
        /// </summary>
        private Dictionary<string, BaseItem> prefabMaps = new();
        /// <summary>
        /// The items currently shown, in drawing order; ClearItems empties this list.
        /// </summary>
        private List<BaseItem> showItems = new();
        private float oldHeight;

        public float OldHeight { get => oldHeight; set => oldHeight = value; }

        protected override void Start()
        {
            InitPanelItemPrefabs();
            scrollbar.onValueChanged.AddListener(DrawBarValue);
            onScrollChanged.AddListener(OnDrawBar);
        }
        protected void Update()
        {
            // Only a change in panel height triggers this re-sync; resizing the content in
            // DrawPropertys does not.
            if (oldHeight != Rect.rect.height)
            {
                oldHeight = Rect.rect.height;
                if (Rect.rect.height >= content.rect.height)
                {
                    scrollbar.size = 0;
                    content.anchoredPosition = new Vector2(0, 0);
                    return;
                }
                scrollbar.size = Rect.rect.height / content.rect.height;
                float max = content.rect.height - Rect.rect.height;
                // Example: a panel of 300 and content of 900 give size 1/3 and max 600, and an
                // offset of 150 gives value 0.25.
                float value = content.anchoredPosition.y / max;
                if (content.anchoredPosition.y + Rect.rect.height > content.rect.height)
                {
                    value = 1;
                    float yPos = value * max;
                    content.anchoredPosition = new Vector2(0, yPos);
                }
                scrollbar.value = value;
            }
        }
        private void DrawBarValue(float value)
        {
            float max = content.rect.height - Rect.rect.height;
            float yPos = value * max;
            content.anchoredPosition = new Vector2(0, yPos);
        }

        private void OnDrawBar(float scrollDelta)
        {
            float yPos = content.anchoredPosition.y + scrollDelta;
            float min = 0;
            float max = content.rect.height - Rect.rect.height;
            // Content no taller than the panel is pinned at 0 and the bar reset, skipping the ratio.
            if (max <= min)
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
                scrollbar.value = 0;
                return;
            }

            if (yPos < min) yPos = min;
            else if (yPos > max) yPos = max;

            Vector2 anchoredPosition = new Vector2(content.anchoredPosition.x, yPos);
            content.anchoredPosition = anchoredPosition;
            scrollbar.value = yPos / (max - min);
        }


        public void DrawPropertys(IPropertiesProvider provider)
        {
            var items = provider.Properties;
            int padding = 15;
            // lastY adds up the stacked height, and each item gets 15 units of padding above it.
            int lastY = 0;
            //绘制一个分页并将对应的BaseItem回收
            ClearItems();
            //按顺序显示全部属性内容
            for (int i = 0, j = items.Length; i < j; i++)
            {
                var data = items[i];
                DrawAnNewProperty(padding, ref lastY, data);
            }

            // Example: two items of height 40 and 60 are placed at y −15 and −70, and the content
            // height becomes 130.
            content.sizeDelta = new Vector2(content.sizeDelta.x, lastY);
        }

        private void DrawAnNewProperty(int padding, ref int lastY, IProperty data)
        {
            EvravelDebug.TODO("失败后回滚");
            try
            {
                // A null property is skipped and lastY is left unchanged.
                if (data == null) { EvravelDebug.Tips("属性为空, 不能绘制."); return; }

                //取得类型名
                string type = data?.PropertyType;
                // A type with no registered pool cannot be drawn, so it is logged and skipped.
                if (!CouldDrawAnContent(type))
                {
                    EvravelDebug.LogError("类型:" + type + "-" + data.GetType().Name + " 无法绘制,因为没有对应的UI设计");
                    return;
                }

                //根据类型名取得UI
                BaseItem contentPrefab = GetBaseItemToUse(type);
                contentPrefab.gameObject.SetActive(true);
                // The GameObject is renamed after its property type.
                contentPrefab.name = data.PropertyType;
                // SetData runs before the height is read, so any size change it makes is counted
                // in the stacking.
                contentPrefab.SetData(data);

                //设置位置
                contentPrefab.Rect.anchoredPosition = new Vector2(0, (-lastY) - padding);
                // The item's height is truncated to an int before it is added.
                lastY += (int)contentPrefab.Rect.rect.height + padding;

                //执行函数
                contentPrefab.BeforeDisplay();
                //加入显示表中
                showItems.Add(contentPrefab);
            }
            catch (Exception e)
            {
                // A failure in one property is reported, and the loop moves on to the next
                // property.
                Program.HandleException(e);
                EvravelDebug.LogError("绘制某属性发生了错误");
            }
        }

        //清理已经显示的Items
        private void ClearItems()
        {
            EvravelDebug.TODO("清理代码");
            // The loop works on a copy because items are removed from showItems inside it.
            var clearItems = new List<BaseItem>();
            clearItems.AddRange(showItems);
            foreach (var item in clearItems)
            {
                string type = item.Type;
                // An item with no Type falls back to its class name as the pool key.
                if (string.IsNullOrEmpty(type))
                {
                    EvravelDebug.LogWarning("尝试回退获取格式类型.");
                    try
                    {
                        Type itemType = item.GetType();
                        item.Type = type = itemType.Name;
                    }
                    catch (Exception e)
                    {
                        Program.HandleException(e);
                    }
                }
                // An item whose type has no pool is destroyed instead of being recycled.
                if (!pool.ContainsKey(type))
                {
                    EvravelDebug.LogError("没有对应的池子,无法处理回收此对象");
                    //丢弃
                    GameObject.Destroy(item.gameObject);
                    return;
                }
                //执行后续
                item.AfterDisplay();
                //存入元素
                pool[type].Push(item);
                //禁用活动
                item.gameObject.SetActive(false);
                showItems.Remove(item);
            }
        }



        private void InitPanelItemPrefabs()
        {
            //基础属性

            join<LightEffectItem>(nameof(GlobalLightingProperty));
            join<AmbientLightItem>(nameof(AmbientLightingProperty));
            //fonts
            join<FontItem>(nameof(TextInfoProperty));
            join<DialogBoxItem>(nameof(DialogInfoProperty));
            // Position uses PropertyUI_Vector3, while rotation and scale share
            // PropertyUI_Vector3Slide, each under its own key and pool.
            join<PropertyUI_Vector3, Property_Position>();
            join<PropertyUI_Vector3Slide, Property_Rotation>();
            join<PropertyUI_Vector3Slide, Property_Scale>();
            // Every concrete type in this assembly that can be assigned to BaseItemAuto is
            // registered automatically by reflection.
            var baseType = typeof(BaseItemAuto);
            var types = baseType.Assembly.GetTypes()
                .Where(t => baseType.IsAssignableFrom(t))
                .Where(t => !t.IsAbstract)
                .ToArray();
            if (types != null && types.Length > 0)
            {
                foreach (var item in types)
                {
                    join(item);
                }
            }
            else
            {
                EvravelDebug.LogError("无法找到自动注册的属性UI类型");
            }
        }

        private void join(Type type)
        {
            try
            {
                // The direct base type must have exactly one generic argument, and that argument's
                // name becomes the key; a type deriving from SomeBase<Foo> registers under Foo.
                Type[] genericTypes = type.BaseType.GetGenericArguments();
                if (genericTypes != null && genericTypes.Length == 1)
                {
                    string assetName = genericTypes[0].Name;
                    BaseItemAuto item = UIMgr.Load(type, prefab) as BaseItemAuto;
                    // Dictionary.Add throws on a duplicate key, and the catch below reports it, so
                    // the type is not registered.
                    prefabMaps.Add(assetName, item);
                    pool.Add(assetName, new Stack<BaseItem>());
                    return;
                }
                else
                {
                    EvravelDebug.LogError("没有适配的属性类型,UI类型和数据类型都是必须的; 或者进行了多重重写(暂不支持)");
                }
            }
            catch (Exception e)
            {
                Program.HandleException(e);
            }
            // This is reached on every failure path, after either the mismatch message or a caught
            // exception.
            EvravelDebug.LogError($"unable register {type?.Name} to resource properties panel");
        }
        //加载并且入池
        private void join<T, T2>() where T : BaseItem where T2 : IProperty
        {
            string assetName = typeof(T2).Name;
            join<T>(assetName);
        }
        private void join<T>(string assetName) where T : BaseItem
        {
            // The explicit registrations run before the reflected ones, so a reflected type with
            // the same key is rejected as a duplicate.
            prefabMaps.Add(assetName, UIMgr.Load<T>(prefab));
            pool.Add(assetName, new Stack<BaseItem>());
        }

        private bool CouldDrawAnContent(string contenttype)
        {
            // A null or empty type name is never drawable.
            if (string.IsNullOrEmpty(contenttype)) return false;
            return pool != null && pool.ContainsKey(contenttype);
        }
        //可复用查找
        private BaseItem GetBaseItemToUse(string contentType)
        {
            // A pooled item is reused when one is available.
            if (pool.Count > 0)
            {
                if (pool[contentType].Count > 0)
                {
                    BaseItem contentPrefab = pool[contentType].Pop();
                    return contentPrefab;
                }
            }
            // Otherwise the registered template is cloned with content as its parent.
            return Instantiate(prefabMaps[contentType], content);
        }


    }
}
