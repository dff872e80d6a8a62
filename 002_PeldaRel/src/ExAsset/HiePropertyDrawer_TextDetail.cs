/*
 * Edits the material of a TextMeshPro text through four modules (face, outline, shadow and glow)
 * and offers a font button that opens the font popup. AsignMaterial reads the text's font
 * material, gives it to the face module, and shows each of the other modules only when the
 * material's keywords or shader call for it. The button's child text mirrors the target's font and
 * color. A module reports a height change by raising a flag; Update then resizes the panel once
 * and lays out the parent. onValueChanged applies a chosen style preset, closes the popup, and
 * rebinds the modules.
 */
using Evravel;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_TextDetail : CalraRio.PropertyDrawer<HieProperty_TextDetail>
    {
        [SerializeField] private Button font;

        [Header("Material Modules")]
        [SerializeField] private MaterialSDF_FaceModule Face;
        [SerializeField] private MaterialSDF_OutlineModule Outline;
        [SerializeField] private MaterialSDF_ShadowModule Shadow;
        [SerializeField] private MaterialSDF_GlowModule Glow;
        
        HieProperty_TextDetail txt=> reference;
        TMP_Text sampleComponent;
        private bool panelSizeChanged = false;
        
        /// <summary>
        /// These are shader keywords that AsignMaterial looks for in the material to decide which
        /// modules to show.
        /// </summary>
        const string FEATURE_OUTLINE = "OUTLINE_ON", FEATURE_SHADOW="UNDERLAY_ON", FEATURE_GLOW="GLOW_ON";
        const string SDF_MOBILE = "TextMeshPro/Mobile/Distance Field";
        const string SDF = "TextMeshPro/Distance Field";
        void Start()
        {
            RegisterEvent();
        }

        void RegisterEvent()
        {
            font.onClick.AddListener(OpenFontPop);

            // The sample text is found even if it is inactive; it previews the target's font.
            sampleComponent = font.GetComponentInChildren<TMP_Text>(true);
            // If Start runs before SetProperty, reference is null and the sample font is cleared.
            sampleComponent.font = reference?.component?.txtComponent.font;
            Face.RectSizeChanged.AddListener(MarkAsPanelSizeChange);
            Outline.RectSizeChanged.AddListener(MarkAsPanelSizeChange);
            Shadow.RectSizeChanged.AddListener(MarkAsPanelSizeChange);
            Glow.RectSizeChanged.AddListener(MarkAsPanelSizeChange);
            
            Face.onValueChanged.AddListener(faceFieldModuleValueChanged);
            Outline.onValueChanged.AddListener(outlineModuleValueChanged);
        }
        void Update()
        {
            if (panelSizeChanged)
            {
                ReCalculateRectSize();
            }
        }

        void ReCalculateRectSize()
        {
            RectTransform rect = transform as RectTransform;
            Vector2 size = rect.sizeDelta;
            
            // The panel height is 105 plus each active module's Height plus 10. For example, with
            // Face at 80 and Outline at 60 active, the height is 105 + 90 + 70 = 265.
            size.y = 105;
            if(Face.gameObject.activeInHierarchy)
                size.y += Face.Height + 10;
            if(Outline.gameObject.activeInHierarchy)
                size.y += Outline.Height + 10;
            if(Shadow.gameObject.activeInHierarchy)
                size.y += Shadow.Height + 10;
            if(Glow.gameObject.activeInHierarchy)
                size.y += Glow.Height + 10;

            rect.sizeDelta = size;
            // This needs the parent to carry a VerticalLayoutGroup, so that siblings move to fit
            // the new height.
            transform.parent.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
            // The flag is cleared only after resizing, so several size events in one frame lead to
            // a single recalculation.
            panelSizeChanged = false;
        }
        void MarkAsPanelSizeChange(float v)
        {
            panelSizeChanged = true;
        }

        private void OpenFontPop()
        {
            // When no font popup exists, both calls are skipped.
            HiePropertyDrawerPopupManager.FontPop?.SetOn();
            HiePropertyDrawerPopupManager.FontPop?.SetSource(this);
        }

        public override void SetProperty(HieProperty_TextDetail property)
        {
            reference = property;

            var fontMaterial = reference.component.txtComponent.font.material;
            AsignMaterial();
        }
        internal void onValueChanged(PropertyPop_TextStyleSelectionsClip target)
        {
            reference.component.SetPreset(target.Reference);
            // The text is refreshed before the modules are rebound, so AsignMaterial reads the
            // material of the preset just applied.
            reference.component.Refresh();
            HiePropertyDrawerPopupManager.FontPop?.SetOff();
            
            AsignMaterial();
        }

        void AsignMaterial()
        {
            EvravelDebug.Log("AsignMaterial 0");
            if (sampleComponent)
            {
                sampleComponent.font = reference.component.txtComponent.font;
                sampleComponent.color = reference.component.txtComponent.color;
            }

            Material fontMaterial = reference?.component?.txtComponent?.fontMaterial;
            System.Collections.Generic.List<string> keywords =
                new System.Collections.Generic.List<string>(fontMaterial.shaderKeywords);

            string shader = fontMaterial.shader.name;
            
            Face.SetTargetMaterial(fontMaterial);
            // Outline is shown when its keyword is on or when the shader is exactly the non-mobile
            // Distance Field shader. Shadow and Glow each need their own keyword.
            if (keywords.Contains(FEATURE_OUTLINE) ||(string.Equals(shader,SDF) ) )
            {
                Outline.gameObject.SetActive(true);
                
                Outline.SetTargetMaterial(fontMaterial);
            }
            else
            {
                Outline.gameObject.SetActive(false);
            }
            if (keywords.Contains(FEATURE_SHADOW))
            {
                Shadow.gameObject.SetActive(true);
                
                Shadow.SetTargetMaterial(fontMaterial);
            }
            else
            {
                Shadow.gameObject.SetActive(false);
            }
            if (keywords.Contains(FEATURE_GLOW))
            {
                Glow.gameObject.SetActive(true);
                
                Glow.SetTargetMaterial(fontMaterial);
            }
            else
            {
                Glow.gameObject.SetActive(false);
            }
            EvravelDebug.Log("AsignMaterial 1");
        }
        void faceFieldModuleValueChanged()
        {
            // Both module handlers only reassign the sample's font from the target text.
            sampleComponent.font = reference?.component?.txtComponent.font;
        }
        void outlineModuleValueChanged()
        {
            sampleComponent.font = reference?.component?.txtComponent.font;
        }
    }
}
