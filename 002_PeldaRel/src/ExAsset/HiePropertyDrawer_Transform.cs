/*
 * Edits a Transform property with three vector fields and three reset buttons. SetProperty copies
 * world position, world euler angles and local scale into the fields and marks them dirty. Each
 * field's change callback writes its vector straight back to the matching member of the same
 * Transform, and each reset button sets its field to a default and marks it dirty.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HiePropertyDrawer_Transform : CalraRio.PropertyDrawer<HieProperty_Transform>
    {
        [SerializeField]
        private HiePropertyVector3Field position;
        [SerializeField]
        private HiePropertyVector3Field rotation;
        [SerializeField]
        private HiePropertyVector3Field scale;
        [SerializeField]
        UnityEngine.UI.Button reset_position;
        [SerializeField]
        UnityEngine.UI.Button reset_rotation;
        [SerializeField]
        UnityEngine.UI.Button reset_scale;

        public HieProperty_Transform Reference => reference;

        // Start is called before the first frame update
        void Start()
        {
            // Assignment replaces any previous handler, so each field reports to exactly one
            // method here.
            position.OnValueChanged = PositionChanged;
            rotation.OnValueChanged = EulerAngleChanged;
            scale.OnValueChanged = ScaleChanged;

            reset_position?.onClick.AddListener(ResetPosition);
            reset_rotation?.onClick.AddListener(ResetRotation);
            reset_scale?.onClick.AddListener(ResetScale);
        }

        void ResetScale()
        {
            // A reset only sets and dirties the field; this method does not write the Transform
            // itself.
            scale.Value = Vector3.one;
            scale.SetDirty();
        }

        void ResetRotation()
        {
            rotation.Value = Vector3.zero;
            rotation.SetDirty();
        }

        void ResetPosition()
        {
            position.Value = Vector3.zero;
            position.SetDirty();
        }



        void ScaleChanged()
        {
            Reference.Value.localScale = scale.Value;
        }

        void EulerAngleChanged()
        {
            Reference.Value.eulerAngles = rotation.Value;
        }

        void PositionChanged()
        {
            // Position and rotation use world space while scale uses local space, matching what
            // SetProperty loads.
            Reference.Value.position = position.Value;
        }

        public override void SetProperty(HieProperty_Transform property)
        {
            reference = property;
            var t = Reference.Value;
            position.Value = t.position;
            rotation.Value = t.eulerAngles;
            scale.Value = t.localScale;
            position.SetDirty();
            rotation.SetDirty();
            scale.SetDirty();
        }
    }
}
