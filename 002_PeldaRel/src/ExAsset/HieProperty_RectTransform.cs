using UnityEngine;

namespace ExAsset
{
    /// <summary>
    /// Property whose value is which RectTransform is edited. Setting Value swaps the target.
    /// </summary>
    public class HieProperty_RectTransform : Property<RectTransform>
    {
        RectTransform referenceRect;
        public override string PropertyType => "recttransform";
        public HieProperty_RectTransform()
        {
            Get = () => { return referenceRect; };
            Set = (obj) => { referenceRect = obj; };
        }
    }
}
