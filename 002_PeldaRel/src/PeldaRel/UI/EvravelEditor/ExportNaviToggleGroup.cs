/*
 * Keeps the ExportNaviToggleBlock tabs under one parent mutually exclusive, using the same logic
 * as ExportCheckToggleGroup. Selecting a tab turns every other tab off, and each Add selects the
 * first tab when none is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PeldaRel.UI.EvravelEditor
{
    class ExportNaviToggleGroup : MonoBehaviour
    {
        List<ExportNaviToggleBlock> Children = new List<ExportNaviToggleBlock>();
        internal void Add(ExportNaviToggleBlock toggle) {
            Children.Add(toggle);
            toggle.onValueChanged.AddListener((bool val) =>
            {
                if (val)
                    setActiveToggle(toggle);
            });
            CheckIsAnyItemsOn();
        }

        private void CheckIsAnyItemsOn() {
            if (Children == null || Children.Count == 0)
                return;
            var count = Children.Count;
            for (int i = 0; i < count; i++) {
                if (Children[i].IsOn)
                    return;
            }
            Children[0].SetToggleActive(true);
        }

        private void setActiveToggle(ExportNaviToggleBlock toggle) {
            // The selected tab is already on, so its own call returns early and raises no further
            // event.
            foreach (var item in Children) {
                item?.SetToggleActive(item == toggle);
            }
        }
    }
}
