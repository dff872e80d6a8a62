/*
 * Edits a UI element's 2D layout and name from a property panel. HieProperty_2DBase holds a
 * component plus a tag saying what kind it is, and it resolves a RectTransform from that component
 * on every access. The drawer copies anchoredPosition, sizeDelta and name from that RectTransform
 * into its fields when SetProperty or MarkAsDirty runs. It writes them back whenever a field
 * changes. Two toggles open and close the layer and rotation pop-ups. SetProperty must run before
 * any field edit, because every change handler goes through reference.
 */
namespace ExAsset
{
    using CalraRio;
    using UnityEngine;
    using UnityEngine.UI;

    public class HiePropertyDrawer_2DBase : PropertyDrawer<HieProperty_2DBase>
    {
        [SerializeField]
        Toggle layerOptions;
        [SerializeField]
        Toggle alignOptions;
        [SerializeField]
        Toggle rotateOptions;
        [SerializeField]
        Button lockObject;
        [SerializeField]
        Button copyObject;
        [SerializeField]
        Button deleteObject;

        [SerializeField]
        HiePropertyDrawer_NumberField positionX;
        [SerializeField]
        HiePropertyDrawer_NumberField positionY;

        [SerializeField]
        HiePropertyDrawer_NumberField sizeX;
        [SerializeField]
        HiePropertyDrawer_NumberField sizeY;
        [SerializeField]
        Toggle linkSize;
        [SerializeField, Header("pop up")]
        PropertyPop_LayerControl layer;
        [SerializeField]
        PropertyPop_RotateControl rotate;
        [SerializeField, Header("pop up")]
        InputField objectNameField;

        void Start()
        {
            layerOptions.onValueChanged.AddListener(layCtrlValueChanged);
            rotateOptions.onValueChanged.AddListener(rotateCtrlValueChanged);
            positionX.OnValueChanged.AddListener(positionChanged);
            positionY.OnValueChanged.AddListener(positionChanged);
            sizeX.OnValueChanged.AddListener(sizeChanged);
            sizeY.OnValueChanged.AddListener(sizeChanged);
            objectNameField.onValueChanged.AddListener(nameFieldValueChanged);
        }

        /// <summary>
        /// A position edit and a size edit both rebuild both vectors from all four fields and write
        /// both, so editing positionX also rewrites the size with whatever sizeX and sizeY
        /// currently show.
        /// </summary>
        void rectBaseDataChanged()
        {
            reference.SetAnchorPosition(getAnchorPosition());
            reference.SetSizeDelta(getSizeDelta());
        }

        private Vector2 getSizeDelta()
        {
            return new Vector2(sizeX.Value, sizeY.Value);
        }

        private Vector2 getAnchorPosition()
        {
            return new Vector2(positionX.Value, positionY.Value);
        }

        private void sizeChanged(float arg0)
        {
            rectBaseDataChanged();
        }

        private void positionChanged(float arg0)
        {
            rectBaseDataChanged();
        }

        private void nameFieldValueChanged(string text)
        {
            reference.setName(text);
        }

        /// <summary>
        /// When turned on, the rotation pop-up is handed the toggle itself; when turned off, it is
        /// only closed.
        /// </summary>
        private void rotateCtrlValueChanged(bool isOn)
        {
            if (isOn)
            {
                rotate.SetOn(this.rotateOptions);
                return;
            }
            rotate.SetOff();
        }

        /// <summary>
        /// Unlike the rotation pop-up, the layer pop-up is opened without being given its toggle.
        /// </summary>
        private void layCtrlValueChanged(bool isOn)
        {
            if (isOn)
            {
                layer.SetOn();
                return;
            }
            layer.SetOff();
        }

        /// <summary>
        /// Stores the property and pulls its current values into the fields; calling it again with
        /// another property points the same fields at that object.
        /// </summary>
        public override void SetProperty(HieProperty_2DBase property)
        {
            this.reference = property;
            UpdateValueByReference();
        }

        /// <summary>
        /// Size is read as sizeDelta and written back as sizeDelta, so editing one field leaves the
        /// object's size as it was, under any anchors.
        /// </summary>
        void UpdateValueByReference()
        {
            var size = reference.getSizeDelta();
            var anchor = reference.GetPosition();
            objectNameField.text = reference.GetName();
            positionX.Value = anchor.x;
            positionY.Value = anchor.y;
            sizeX.Value = size.x;
            sizeY.Value = size.y;
        }

        /// <summary>
        /// Re-reads the target, so changes made to the RectTransform elsewhere show up in the
        /// fields.
        /// </summary>
        public override void MarkAsDirty()
        {
            UpdateValueByReference();
        }
    }

    /// <summary>
    /// No member here uses the int type argument; all data goes straight to the resolved
    /// RectTransform.
    /// </summary>
    public class HieProperty_2DBase : Property<int>
    {
        public override string PropertyType => "2Dbase";

        public override string[] interestkeywords { get; } = new string[]
        {
            "transform","rectTransform"
        };

        /// <summary>
        /// Held as Component so that one field can carry a RectTransform or either behaviour kind;
        /// objType says which cast rect applies.
        /// </summary>
        Component target;

        public HieProperty_2DBase(RectTransform rect)
        {
            this.target = rect;
            objType = type.RectTransform;
        }

        /// <summary>
        /// Resolved anew on each access rather than cached. For the two behaviour kinds, the target
        /// is cast to RectMonoBehaviour and its Rect is used. If that cast fails, the result is
        /// null, as it is for any tag not listed, and the getters and setters below then have no
        /// RectTransform to work on.
        /// </summary>
        private RectTransform rect
        {
            get
            {
                switch (this.objType)
                {
                    case type.SceneObjectScreen:
                    case type.VisionGraphicBehaviour:
                        var screenBeh = target as RectMonoBehaviour;
                        return screenBeh?.Rect;
                    case type.RectTransform:
                        return target as RectTransform;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Set once by the constructor that was used and never changed afterwards; it picks the
        /// branch taken in rect.
        /// </summary>
        internal enum type
        {
            SceneObjectScreen,
            VisionGraphicBehaviour,
            RectTransform
        }
        type objType;

        public HieProperty_2DBase(SceneObjectScreen screenobj)
        {
            this.objType = type.SceneObjectScreen;
            this.target = screenobj;
        }

        public HieProperty_2DBase(VisionGraphicBehaviour component)
        {
            this.target = component;
            this.objType = type.VisionGraphicBehaviour;
        }

        /// <summary>
        /// Returns anchoredPosition, which is relative to the anchors, not a world position.
        /// </summary>
        public Vector2 GetPosition()
        {
            return this.rect.anchoredPosition;
        }

        public Vector2 getSizeDelta()
        {
            return this.rect.sizeDelta;
        }

        internal void SetAnchorPosition(Vector2 value)
        {
            this.rect.anchoredPosition = value;
        }

        internal void SetSizeDelta(Vector2 value)
        {
            this.rect.sizeDelta = value;
        }

        internal void setName(string newName)
        {
            this.rect.name = newName;
        }

        internal string GetName()
        {
            return this.rect.name;
        }
    }
}
