/*
 * Edits a transform property's Vector3 through three slider-input fields, set up either for
 * rotation (degrees, reset to zero) or for scale (two decimals, range 0.05–20, linkable axes,
 * reset to one). SetData copies the property's vector into a local copy and into the fields while
 * isSettingData is raised. Each field's DrawData callback then updates that copy, or all three
 * axes when linked, and RefreshData writes the copy back to the property and asks it to refresh
 * the transform. The reset and link buttons on the title row go through delegates chosen for each
 * property kind.
 */
using System;
using PeldaRel.Datas;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using UnityEngine;


namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/Vector3Slider")]
    public class PropertyUI_Vector3Slide : BaseItem
    {
        [SerializeField]
        private TextSliderInputElement x;
        [SerializeField]
        private TextSliderInputElement y;
        [SerializeField]
        private TextSliderInputElement z;
        [SerializeField]
        private TextResetElement titleItem;
        private Property_TransformBase transformProperty;
        private Vector3 value;
        /// <summary>
        /// This flag is set only during SetData, and the Draw handlers return early while it is
        /// true, so callbacks raised while the fields are loaded are not treated as user edits.
        /// </summary>
        private bool isSettingData=false;

        /// <summary>
        /// When true, editing any one axis sets all three axes to that value.
        /// </summary>
        private bool isLinked = false;
        private bool canReset = false;

        /// <summary>
        /// These are assigned by SetRotationData or SetScaleData and stay null for other property
        /// kinds, so the title buttons then have no effect.
        /// </summary>
        System.Action<bool> onLinkClick;
        System.Action onResetClick;

        protected override void Start()
        {
            InitListener();
        }

        protected override void InitListener()
        {
            x.DrawData = DrawX;
            y.DrawData = DrawY;
            z.DrawData = DrawZ;
            titleItem.onResetClick = this.OnResetMethodCall;
            titleItem.onLinkClick = this.OnLinkMethodCall;
        }

        public override void SetData(IProperty property)
        {
            isSettingData = true;
            base.SetData(property);
            transformProperty = property as Property_TransformBase;
            value = transformProperty.Value;
            titleItem.SetText(transformProperty.PropertyName);
            // Only rotation and scale get their own setup; any other transform property keeps the
            // fields' current type and gets no reset or link action.
            if (property is Property_Rotation)
            {
                SetRotationData();
            }
            else if (property is Property_Scale)
            {
                SetScaleData();
            }
            RedisplayValue();
            isSettingData = false;
        }

        private void SetRotationData()
        {
            titleItem.SetShowlink(false);
            titleItem.SetShowReset(true);
            x.Type = NumberFieldType.Degree;
            y.Type = NumberFieldType.Degree;
            z.Type = NumberFieldType.Degree;
            // Reset writes zero to the property first and then shows it in the fields.
            onResetClick = () => { value = Vector3.zero; RefreshData(); RedisplayValue();  };
            onLinkClick = (bool b) => { isLinked = b; };
        }

        private void SetScaleData()
        {
            titleItem.SetShowlink(true);
            titleItem.SetShowReset(true);
            // Scale starts out linked each time a scale property is loaded, so uniform scaling is
            // the default.
            isLinked=true;
            titleItem.SetLinked(isLinked);
            onLinkClick =(bool b) => { isLinked = b; };
            onResetClick = () => { value = Vector3.one; RefreshData(); RedisplayValue(); };
            x.Type = NumberFieldType.Decimal;
            y.Type = NumberFieldType.Decimal;
            z.Type = NumberFieldType.Decimal;

            x.SetRound(2);
            y.SetRound(2);
            z.SetRound(2);
            // Each scale axis is bounded to 0.05–20, and SetRound(2) above keeps two decimals.
            x.SetMinMax(0.05f,20f,true,1);
            y.SetMinMax(0.05f,20f,true,1);
            z.SetMinMax(0.05f,20f,true,1);
        }

        private void RedisplayValue()
        {
            x.SetValue(value.x);
            y.SetValue(value.y);
            z.SetValue(value.z);
        }

        private void DrawX(float value)
        {
            if (isSettingData) return;
            if (isLinked)
            {
                // Linked example: entering 1.5 on X makes value (1.5, 1.5, 1.5), and Y and Z are
                // overwritten to match, so their earlier values are lost.
                this.value = Vector3.one * value;
                y.SetValue(this.value.y);
                z.SetValue(this.value.z);
            }
            else
            {
                this.value.x = value;
            }
            // Any user edit enables Reset again; OnResetMethodCall disables it after a reset.
            titleItem.SetResetInteractable(true);
            RefreshData();
        }

        private void DrawY(float value)
        {
            if (isSettingData) return;
            if (isLinked)
            {
                this.value = Vector3.one * value;
                x.SetValue(this.value.x);
                z.SetValue(this.value.z);
            }
            else
            {
                this.value.y = value;
            }
            titleItem.SetResetInteractable(true);

            RefreshData();
        }

        private void DrawZ(float value)
        {
            if (isSettingData) return;
            if (isLinked)
            {
                this.value = Vector3.one * value;
                x.SetValue(this.value.x);
                y.SetValue(this.value.y);
            }
            else
            {
                this.value.z = value;
            }
            titleItem.SetResetInteractable(true);

            RefreshData();
        }

        /// <summary>
        /// The whole local vector is written to the property, then RefreshTransformData is called
        /// so the change is applied.
        /// </summary>
        protected override void RefreshData()
        {
            transformProperty.Value = value;
            transformProperty.RefreshTransformData();
        }

        private void OnLinkMethodCall(bool obj)
        {
            onLinkClick?.Invoke(obj);
        }

        private void OnResetMethodCall()
        {
            // The reset action runs first, and only then is the button greyed out.
            onResetClick?.Invoke();
            titleItem.SetResetInteractable(false);
        }

    }
}
