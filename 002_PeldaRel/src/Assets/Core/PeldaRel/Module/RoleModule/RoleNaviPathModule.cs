/*
 * Declares an editor module class that adds no members to its EditorModule base.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.Module.Core;

namespace Assets.Core.PeldaRel.Module.RoleModule
{
    public class RoleNaviPathModule : EditorModule
    {

    }
}
