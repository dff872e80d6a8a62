/*
 * Wires the scene view's right-hand toggles to the editor: grid toggles the editor grid, the pins
 * toggle toggles scene points, and the label toggle only logs. At start the grid icon is tinted
 * blue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/RightToolBar")]
    internal class RightToolBarUI : UIElement
    {
        [SerializeField]
        private Toggle gridToggle;
        [SerializeField]
        private Toggle labelToggle;
        [SerializeField]
        private Toggle SystemPinsToggle;
        [SerializeField]
        private Image gridIcon;
        [SerializeField]
        private Image labelIcon;

        protected override void Start()
        {
            gridToggle.onValueChanged.AddListener(OnClickGridToggle);
            labelToggle.onValueChanged.AddListener(OnClickLabelToggle);
            SystemPinsToggle.onValueChanged.AddListener(OnClickPointToggle);
            
            // This is the same blue as the toggles' selected colour, so the grid icon starts out
            // looking selected.
            gridIcon.color = new Color(0.01f, 0.58f, 1f);
        }
        
        private void OnClickGridToggle(bool isOn)
        {
            PeldaRelEditor.Editor.SetEditorGrid(isOn);
        }

        private void OnClickLabelToggle(bool isOn)
        {
            EvravelDebug.Log("在点击标签开关后");
        }
        private void OnClickPointToggle(bool ison)
        {
            PeldaRelEditor.Editor.SetEditorScenePoint(ison);
        }
    }
}
