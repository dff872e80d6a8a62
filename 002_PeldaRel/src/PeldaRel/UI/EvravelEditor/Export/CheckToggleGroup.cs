/*
 * Makes its registered ExportCheckToggleBlock children behave as one-of-many. When a child reports
 * true, every other child is switched off. After each registration, the first child is switched on
 * if none is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor.Export
{
    public class CheckToggleGroup : UILayout
    {
        List<ExportCheckToggleBlock> Children = new List<ExportCheckToggleBlock>();

        public void SetActiveToggle(ExportCheckToggleBlock toggle)
        {
            foreach (var item in Children)
            {
                // Null entries are skipped, and each child is set to whether it is the chosen one.
                item?.SetToggleActive(item == toggle);
            }
        }

        internal void Add(ExportCheckToggleBlock toggle)
        {
            Children.Add(toggle);
            toggle.onValueChanged.AddListener((val) =>
           {
               if (val)
               {
                   SetActiveToggle(toggle);
               }
           });
            // Because this runs after every Add, the first child is switched on when it registers
            // while off, and later children then find a child already on.
            CheckIsAnyItemsOn();
        }

        private void CheckIsAnyItemsOn()
        {
            if (Children == null || Children.Count == 0)
                return;
            var len = Children.Count;
            for (int i = 0; i < len; i++)
            {
                if (Children[i].IsOn)
                    return;
            }
            Children[0].SetToggleActive(true);
        }
    }
}
