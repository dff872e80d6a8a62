/*
 * Makes the TextToggleBlock children behave as one-of-many. Each block registers itself from its
 * own Start. When a block turns on, the others are switched off. After each registration, the
 * first block is switched on if none is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor.Export
{
    class HeadToggleGroup : UILayout
    {
        List<TextToggleBlock> Children = new List<TextToggleBlock>();

        internal void Add(TextToggleBlock toggle)
        {
            Children.Add(toggle);
            toggle.onValueChanged.AddListener((val) =>
            {
                if (val)
                {
                    // The chosen block is already on, so its SetToggleActive returns early. The
                    // others fire onValueChanged(false), which this listener ignores.
                    SetActiveToggle(toggle);
                }
            });
            CheckIsAnyItemsOn();
        }

        void SetActiveToggle(TextToggleBlock toggle)
        {
            foreach (var item in Children)
            {
                item?.SetToggleActive(item == toggle);
            }
        }

        void CheckIsAnyItemsOn()
        {
            if (Children == null || Children.Count == 0)
                return;
            var len = Children.Count;
            for (int i = 0; i < len; i++)
            {
                if (Children[i].IsOn)
                    return;
            }
            // The listener is already attached, so turning this block on also runs SetActiveToggle
            // and HeadToggle's callback.
            Children[0].SetToggleActive(true);
        }
    }
}
