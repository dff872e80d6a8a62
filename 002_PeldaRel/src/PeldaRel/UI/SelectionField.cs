/*
 * Declares two empty types: an Interactable subclass and a UGUILayout subclass.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{
    class SelectionFieldUI : Interactable
    {

    }
    class SelectionField : UGUILayout
    {

    }
}
