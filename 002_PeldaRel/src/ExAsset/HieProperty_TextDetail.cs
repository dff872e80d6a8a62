/*
 * Wraps the TMP style control whose material and preset the text detail drawer edits. The
 * constructor sets the control.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_TextDetail : Property<int>
    {
        internal VisionTextBehaviourTMProStyleControl component;
        public HieProperty_TextDetail(VisionTextBehaviourTMProStyleControl styleCtrl)
        {
            component = styleCtrl;
        }

        public override string PropertyType => "textdetail";
    }
}
