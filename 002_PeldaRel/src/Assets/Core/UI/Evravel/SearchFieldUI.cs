/*
 * Declares two empty internal classes; SearchFieldUI derives from Interactable.
 */
using UnityEngine;
using UnityGUIFramework.Essential;

namespace Assets.Core.UI.Evravel
{
    internal class SearchFieldUI : Interactable{

    }
    internal class SearchField
    {
    }
}
