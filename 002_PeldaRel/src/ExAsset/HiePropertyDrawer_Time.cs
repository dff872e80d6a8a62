/*
 * Declares an empty class with no base type and no members.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ExAsset
{
    public class HiePropertyDrawer_Time
    {
    }
}
