/*
 * Builds a right-aligned row of icon toggle buttons, one per KnownTimelineFeatures entry, and
 * reports each toggle through onFeaturesUpdated. UpdateUI makes sure a shared pool of button
 * objects exists, returns the current buttons to it, then pops one button per feature, binds it
 * and lays it out right to left with a moving caret. Each button keeps the feature object it was
 * given. A toggle therefore writes Enabled straight onto the caller's object before raising the
 * event with that same object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.Timelines;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;

namespace PeldaRel.EditorUI
{
    public class TimelineFeatureControlUI : RectMonoBehaviour
    {
        private KnownTimelineFeatures[] features;

        /// <summary>
        /// Rebuilds the whole row on every call. A null array is logged and treated as empty, which
        /// leaves no buttons. Keywords must differ within one array, because featureUIs.Add throws
        /// on a repeated key.
        /// </summary>
        internal void UpdateUI(KnownTimelineFeatures[] features)
        {
            if (features == null)
            {
                EvravelDebug.LogError("Features不能为空: " + this?.name);
                features = new KnownTimelineFeatures[0];
            }
            // The pool has to exist before tryClear pushes buttons back into it.
            checkPrefabPool();
            tryClear();
            this.features = features;
            // The caret starts at the parent's right-middle anchor and moves left as each button
            // is placed.
            Vector2 caret = Vector2.zero;
            foreach (var item in features)
            {
                var func = pool.Pop();
                func.SetParent(this);
                func.SetFeature(item);
                func.SetCaret(ref caret);
                featureUIs.Add(item.Keyword, func);
            }
        }

        /// <summary>
        /// Hands every live button back to the pool and empties the map, so buttons are reused
        /// rather than destroyed.
        /// </summary>
        private void tryClear()
        {
            if (featureUIs != null)
            {
                foreach (var item in featureUIs)
                    pool.Push(item.Value);
                featureUIs.Clear();
            }
        }

        /// <summary>
        /// Static, so once any instance has created it, every instance of this control draws from
        /// the same pool.
        /// </summary>
        private static ObjectPool<FeatureBehaviour> pool;
        /// <summary>
        /// Only when the editor has no FeatureBehaviour pool yet, builds a 24 by 24 template with
        /// an Image, a Toggle and a FeatureBehaviour. It registers that template with the editor
        /// and caches the resulting pool in the static field.
        /// </summary>
        private void checkPrefabPool()
        {
            if (!PeldaRelEditor.Editor.ObjectPool_Contains<FeatureBehaviour>())
            {
                var functor = new GameObject("prefab");
                functor.transform.SetParent(this.transform);
                var prefabRect = functor.RawComponent<RectTransform>();
                functor.transform.localScale = Vector3.one;
                functor.transform.localRotation = Quaternion.identity;
                prefabRect.SetAsDefaultValue();
                prefabRect.sizeDelta = new Vector2(24, 24);
                var asset = functor.AddComponent<FeatureBehaviour>();
                asset.mainGraphic = functor.AddComponent<Image>();
                asset.Toggle = functor.AddComponent<Toggle>();
                PeldaRelEditor.Editor.ObjectPool_init(asset);
                pool = PeldaRelEditor.Editor.GetObjectPool<FeatureBehaviour>();
            }
        }

        /// <summary>
        /// Live buttons, keyed by feature Keyword.
        /// </summary>
        private Dictionary<string, FeatureBehaviour> featureUIs = new Dictionary<string, FeatureBehaviour>();
        public UnityTimelineCheckEvent onFeaturesUpdated = new UnityTimelineCheckEvent();

        private class FeatureBehaviour : RectMonoBehaviour, IObjectPoolObject
        {
            public Image mainGraphic;
            public Toggle Toggle;
            public TimelineFeatureControlUI parent;
            KnownTimelineFeatures Feature;
            protected override void Start()
            {
                // Subscribed once in Start, so rebinding a pooled button later does not add a
                // second listener.
                Toggle.onValueChanged.AddListener(tryCallbackParent);
            }

            /// <summary>
            /// Toggles that arrive while the button is inactive, such as on a recycled instance,
            /// are ignored.
            /// </summary>
            private void tryCallbackParent(bool isOn)
            {
                if (!gameObject.activeInHierarchy)
                    return;
                // Writes onto the same KnownTimelineFeatures instance passed to SetFeature, so
                // listeners see the new value on the object they receive.
                Feature.Enabled = isOn;
                parent.onFeaturesUpdated.Invoke(Feature);
            }

            public void Prepare()
            {
                gameObject.SetActive(true);
            }

            public void Recycle()
            {
                gameObject.SetActive(false);
            }

            public void OnInstantiate()
            {
                EvravelDebug.TODO("时间轴功能按钮实现了.");
            }

            internal void SetParent(TimelineFeatureControlUI parent)
            {
                this.parent = parent;
                transform.SetParent(parent.transform);
            }

            private Color activedColor;
            private Color deactivedColor;
            /// <summary>
            /// Reads both state colours from the TimelineColors palette. It sets the toggle without
            /// firing onValueChanged, so rebinding does not report a change. The deactivated icon
            /// is chosen only when the feature is off and such an icon is given. The image is
            /// resized to the sprite's native size, and SetCaret then reads that size as the width.
            /// </summary>
            internal void SetFeature(KnownTimelineFeatures feature)
            {
                activedColor = ResMgr.TimelineColors["激活的功能"];
                deactivedColor = ResMgr.TimelineColors["未激活的功能"];
                Feature = feature;
                Toggle.SetIsOnWithoutNotify(feature.Enabled);
                string icon_name = feature.icon;
                if (!feature.Enabled && !string.IsNullOrEmpty(feature.icon_Deactived))
                    icon_name = feature.icon_Deactived;
                mainGraphic.sprite = ResMgr.Load<Sprite>(icon_name);
                mainGraphic.color = feature.Enabled ? activedColor : deactivedColor;
                this.name = feature.Keyword;
                this.RawComponent<TipsContent>().tips = feature.feature_tips;
                mainGraphic.SetNativeSize();
            }
            /// <summary>
            /// Anchors the button at the parent's right-middle, steps the caret left by half this
            /// button's width and places the button there, then steps left a further 15 pixels. For
            /// two 24-pixel icons, the first lands at x = -12, the caret moves to -27, and the
            /// second lands at -39.
            /// </summary>
            internal void SetCaret(ref Vector2 caret)
            {
                Rect.anchorMax = Rect.anchorMin = new Vector2(1, 0.5f);
                caret -= new Vector2(Rect.rect.width * 0.5f, 0);
                Rect.anchoredPosition = caret;
                caret += Vector2.left * 15;
            }
        }

    }
    public class KnownTimelineFeatures
    {
        public string Keyword;
        public bool Enabled;
        public string icon;
        public string icon_Deactived;
        public string feature_tips = "提示";
    }
}
