/*
 * Represents one pooled row of the scene point list. Initialize places the row and sets its point
 * and preview texture. Pressing its button asks Editor.ViewController to re-assign to that point.
 * Prepare shows the row and Recycle hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/PreviewPoint")]
    internal class PreviewPointUI : UIElement, IObjectPoolObject
    {
        [SerializeField] private Button pointButton;
        [SerializeField] private RawImage previewImage;
        [SerializeField] private Image selectedBox;

        /// <summary>
        /// Shadows Component.transform, so in this class transform means the scene point from
        /// Initialize, not this row's own transform.
        /// </summary>
        private Transform transform;

        public void OnInstantiate()
        {
            EvravelDebug.Log("实例化一个场景预览点位");
        }
        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        internal void Initialize(Vector2 position, Transform transform, RenderTexture texture)
        {
            Rect.anchoredPosition = position;
            this.transform = transform;
            previewImage.texture = texture;
        }
        protected override void Start()
        {
            pointButton.onClick.AddListener(OnChangeScenePoint);
        }

        private void OnChangeScenePoint()
        {
            EvravelDebug.Log("切换场景预览点位");
            Editor.ViewController.ReAsignTo(transform);
        }

        internal void SetSelectedBoxActive(bool value)
        {
            selectedBox.gameObject.SetActive(value);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }
    }
}
