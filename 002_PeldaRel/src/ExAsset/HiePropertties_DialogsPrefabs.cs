/*
 * Lists character dialog presets as clips that a UIPanelDataStruct produces from a hidden template
 * clip, and passes the dialog id of a clicked clip to the owning preset drawer. UpdatePrefabView
 * clears the displayed clips, adds one clip per dialog in list order, and then hooks each clip's
 * selection to SetActiveDialog. SetActiveDialog calls the parent's SetCurrentNewDialogStyle.
 * SetParent has to run before any clip is clicked, because parent is used without a null check.
 */
using System.Collections.Generic;
using CalraRio;
using UnityEngine;
using UnityEngine.Events;

namespace ExAsset
{
    public class HiePropertties_DialogsPrefabs : MonoBehaviour
    {
        class dataStruct : UIPanelDataStruct<HiePropertties_DialogsPrefabsClip>{}
        [SerializeField] HiePropertties_DialogsPrefabsClip prefab;
        bool isRunStart = false;
        dataStruct ds = new dataStruct();
        HiePropertyDrawer_DialogPresets parent;
        void Start()
        {
            // The guard lets UpdatePrefabView force this setup before Unity calls Start, while
            // still assigning and hiding the template only once.
            if (isRunStart) return;
            isRunStart = true;
            ds.prefab = prefab;
            prefab.gameObject.SetActive(false);
        }

        internal void SetParent(HiePropertyDrawer_DialogPresets parent)
        {
            this.parent = parent;
        }
        internal void UpdatePrefabView(List<CharacterDialog> prefabs)
        {
            Start();
            ds.ClearAlreadyDisplay();
            int count = prefabs.Count;
            for (int i = 0; i < count; i++)
            {
                drawPrefab(prefabs[i]);
            }

            // Callbacks are attached only after every clip for this list has been drawn.
            foreach (var ps in ds.alreadyDisplay)
            {
                ps.SetDialogSelectCallback(SetActiveDialog);
            }
        }

        internal void SetCurrentActived(string dialogID)
        {
            foreach (var cart in ds.alreadyDisplay)
            {
                cart.SetSelectedMatch(dialogID);
            }
        }

        void SetActiveDialog(string dialogId)
        {
            parent.SetCurrentNewDialogStyle(dialogId);
        }

        private void OnDisable()
        {
            // The null-conditional call allows OnDisable to run even if ds were never created.
            ds?.ClearAlreadyDisplay();
        }

        void drawPrefab(CharacterDialog dialog)
        {
            var scroll = ds.GetT();
            ds.alreadyDisplay.Add(scroll);
            scroll.Prepare();
            scroll.SetDialog(dialog);
            // Moving each new clip to the last sibling keeps the on-screen order the same as the
            // list order.
            scroll.transform.SetAsLastSibling();
        }
    }
}
