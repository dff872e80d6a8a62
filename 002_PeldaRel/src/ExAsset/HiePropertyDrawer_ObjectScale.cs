/*
 * Declares a drawer for the object-scale property whose SetProperty does nothing.
 */
using ExAsset;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ExAsset
{
    /// <summary>
    /// Object Scale for Unuse.
    /// </summary>
    [Obsolete("未实现,暂不使用", false)]
    public class HiePropertyDrawer_ObjectScale : CalraRio.PropertyDrawer<HieProperty_ObjectScale>
    {
        public override void SetProperty(HieProperty_ObjectScale property)
        {
        }
    }
}
