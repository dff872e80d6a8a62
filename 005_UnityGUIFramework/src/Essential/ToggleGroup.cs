/*
 * Finds or adds a ToggleGroupUI on a toggle's parent transform, joins the toggle to it, and
 * returns that container's ToggleGroup; a toggle without a parent gets null.
 */
using UnityEngine;

namespace UnityGUIFramework.Essential
{
    public class ToggleGroup
    {
        public static ToggleGroup TeamUp(ToggleUI toggle)
        {
            Transform parent = toggle?.transform?.parent;
            if (!parent)
            {
                return null;
            }
            ToggleGroupUI gp = parent.GetComponent<ToggleGroupUI>();
            if (!gp)
            {
                gp = parent.gameObject.AddComponent<ToggleGroupUI>();
                gp.Init();
            }
            gp.Join(toggle);
            return gp?.Group;
        }
    }
}
