/*
 * Displays a property's FieldName as a heading; the title property adds only its type key and no
 * value handling.
 */
namespace ExAsset
{
    using CalraRio;
    using UnityEngine;

    public class HiePropertyDrawer_titleText : PropertyDrawer<HieProperty_Title>
    {
        public override void SetProperty(HieProperty_Title property)
        {
            this.reference = property;
            FieldText.text = reference.FieldName;
        }
    }

    public class HieProperty_Title : Property<string>
    {
        public override string PropertyType => "title";
    }
}
