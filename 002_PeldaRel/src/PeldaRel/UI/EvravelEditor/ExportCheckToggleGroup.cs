/*
 * Keeps the ExportCheckToggleBlock children of one parent mutually exclusive: switching one on
 * turns every other member off. It also switches on the first member after an Add if none is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PeldaRel.UI.EvravelEditor
{
    class ExportCheckToggleGroup : MonoBehaviour
    {
        List<ExportCheckToggleBlock> Children = new List<ExportCheckToggleBlock>();
        internal void Add(ExportCheckToggleBlock toggle) {
            Children.Add(toggle);
            toggle.onValueChanged.AddListener((bool val) =>
            {
                if (val)
                    setActiveToggle(toggle);
            });
            // Example: with A and B both off, adding A switches A on. Adding B then finds A on and
            // leaves both as they are.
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

        private void setActiveToggle(ExportCheckToggleBlock toggle) {
            foreach (var item in Children) {
                item?.SetToggleActive(item == toggle);
            }
        }
    }
}
