/*
 * Keeps a group of HomeNaviToggleBlock toggles exclusive. Each added toggle gets a listener that,
 * when it turns on, sets every registered toggle's active state to whether it is that toggle.
 * After each add, if none is on, the first one is switched on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel.UI.UIAlias
{
    internal class HomeNaviToggle : MonoBehaviour
    {
        internal void Add(HomeNaviToggleBlock toggle)
        {
            Children.Add(toggle);

            toggle.onValueChanged.AddListener((bool val) =>
            {
                if (val)
                    setActiveToggle(toggle);

            });
            // Example: adding A while it is off switches A on; adding B afterwards while off
            // leaves A as the one that is on.
            CheckIsAnyItemsOn();
        }

        private void CheckIsAnyItemsOn()
        {
            // Children is initialised at its declaration, so normally only the empty case returns
            // here.
            if (Children == null || Children.Count == 0)
                return;

            var childrenCount = Children.Count;
            for(int i = 0; i < childrenCount; i++)
            {
                if (Children[i].IsOn)
                    return;
            }
            //至少有一个Toggle打开
            Children[0].SetToggleActive(true);
        }

        private void setActiveToggle(HomeNaviToggleBlock toggle)
        {
            foreach(var c in Children)
            {
                c?.SetToggleActive(c == toggle);
            }
        }

        private List<HomeNaviToggleBlock> Children = new List<HomeNaviToggleBlock>();
    }
}
