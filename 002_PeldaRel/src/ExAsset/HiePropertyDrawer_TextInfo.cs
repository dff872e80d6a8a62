/*
 * Edits a TMP text's font, size, color, alignment and style by writing straight to the property's
 * txtComponent. SetProperty loads the current values into the controls. Writes from the controls
 * are ignored until init_finished is set by a callback 0.1 s later, so change events caused by
 * filling the controls do not write back. Font choice goes through a global popup and
 * reference.SetFontFile. FontColor receives hooks that open the shared picker with the text's
 * color, read the picker's color, and report whether the picker is still active.
 */
using Evravel;
using Evravel.Account;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_TextInfo : CalraRio.PropertyDrawer<HieProperty_TextInfo>
    {
        [SerializeField] private Button openFontSelection;
        [SerializeField] private Text fontNameFieldText;
        [SerializeField] private HiePropertyDrawer_NumberField fontSize;
        [SerializeField] private HiePropertyDrawer_ColorProvider FontColor;
        [SerializeField] private HiePropertyDrawer_fontGeoDetail FontGeo;
        void Start()
        {
            RegisterEvent();
        }

        /// <summary>
        /// Once set, init_finished stays true for this drawer, including across later SetProperty
        /// calls.
        /// </summary>
        bool init_finished = false;
        void fontSelectionClicked()
        {
            GlobalCanvas.PopupFontSelection(transform as RectTransform, OnSetSelectFontInfo);

            
        }

        void OnSetSelectFontInfo(UnityFontInfo info)
        {
            fontNameFieldText.text = info.DisplayName;
            // The label shows the chosen font's display name before the TMP font asset is assigned
            // and OnValueChanged is raised.
            reference.SetFontFile(info);
        }
        void RegisterEvent()
        {
            openFontSelection.onClick.AddListener(fontSelectionClicked);
            fontSize.OnValueChanged.AddListener(fontSizeChanged);
            FontColor.OnValueChanged.AddListener(fontColorValueChanged);
            FontGeo.OnFontStyleChanged.AddListener(fontStyleChanged);
            FontGeo.OnTextAlignChanged.AddListener(fontAlignmentChanged);
            
            FontColor.OnStartPickColorColor.AddListener(EnableColorPicker);
            FontColor.OnPickingColor.AddListener(UpdateFieldColorByColorPicker);
            FontColor.UpdatePickingState = GetColorPickerAlive;
        }

        private void fontAlignmentChanged(int alignment)
        {
            if(!canUpdateValueNow()) return;
            
            // The int from FontGeo is cast directly to TextAlignmentOptions, so it must be one of
            // that enum's values.
            reference.txtComponent.alignment = (TextAlignmentOptions) alignment;
        }

        private void fontStyleChanged(FontStyles fontStyle)
        {
            if(!canUpdateValueNow()) return;
            reference.txtComponent.fontStyle = fontStyle;
        }

        bool GetColorPickerAlive()
        {
            return Evravel.ColorPicker.Picker.gameObject.activeInHierarchy;
        }
        void UpdateFieldColorByColorPicker()
        {
            Color temp = Evravel.ColorPicker.Picker.GetColor();
            FontColor.SetColor(temp);
        }

        void EnableColorPicker()
        {
            // The picker opens on the text's current color rather than on the field's color.
            Evravel.ColorPicker.Picker.SetOn(reference.txtComponent.color);
        }
        
        void fontColorValueChanged(UnityEngine.Color color)
        {
            if(!canUpdateValueNow()) return;
            
            reference.txtComponent.color= color;
        }

        void fontSizeChanged(float newFontSize)
        {
            if(!canUpdateValueNow()) return;
            reference.txtComponent.fontSize = newFontSize;
        }

        bool canUpdateValueNow()
        {
            if (!init_finished)
            {
                EvravelDebug.LogWarning("JUST NOT SET FINISHED");
                return false;
            }
            return true;
        }
        public override void SetProperty(HieProperty_TextInfo property)
        {
            reference = property;
            var text=  reference.txtComponent;

            fontNameFieldText.text = text.font?.name;
            fontSize.Value = text.fontSize;
            FontColor.SetColor(text.color);
            FontGeo.SetAlign(text.alignment);
            FontGeo.SetStyle(text.fontStyle);
            // Spacing is shown in FontGeo, but no listener here writes spacing back to the text.
            FontGeo.SetSpacing(text.lineSpacing,text.characterSpacing);

            // The 0.1 s delay keeps canUpdateValueNow returning false while the control events
            // from the values set above arrive.
            CoroutineProcessor.Begin(() =>
            {
                init_finished = true;
            }, 0.1f);
            EvravelDebug.LogWarning("FINISHED SET");
        }
    }
}
