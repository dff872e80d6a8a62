/*
 * Drawer for the older Vector3 property that only shows the field name as its label.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HiePropertyDrawer_Vector3 : CalraRio.PropertyDrawer<HieProperty_Vector3old>
    {
        public override void SetProperty(HieProperty_Vector3old property)
        {
            reference = property;
            FieldText.text = reference.FieldName;
        }
    }
}
