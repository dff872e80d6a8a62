/*
 * Shows the dialog presets from the editor's BuiltInAssetRoleDialog library for one character's
 * dialog content, and applies the preset the user picks. OnEnable builds the list and marks the
 * current dialogID. A selection then comes back through SetCurrentNewDialogStyle, which stores the
 * id and asks the role's HeadTrace to restyle the dialog.
 */
using System;
using CalraRio;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_DialogPresets : CalraRio.PropertyDrawer<HieProperty_DialogPresets>
    {
        [SerializeField] private HiePropertties_DialogsPrefabs drawer;
        /// <summary>
        /// This is a static callback shared by all instances. The first instance destroyed invokes
        /// it and then clears it.
        /// </summary>
        internal static Action dialogPropertiesDisableCallback;
        bool blockChangeCallback = false;
        private void OnEnable()
        {
            // Until a property is set, enabling the drawer does not build the list.
            if (reference == null)
                return;

            drawer.SetParent(this);
            var lib = PeldaRelEditor.Editor.Libraries.GetLibrary<BuiltInAssetRoleDialog>();
            if (lib)
            {
                var prefabs = lib.List();
                // Changes are blocked while the list is rebuilt and marked, so that any selection
                // callback fired during the rebuild does not overwrite dialogID.
                blockChangeCallback = true;
                drawer.UpdatePrefabView(prefabs);
                drawer.SetCurrentActived(reference.Content.data.dialogID);
                blockChangeCallback = false;
            }
            else
                throw new Exception("Cannot Get BuiltInAssetRoleDialog");
        }

        private void OnDestroy()
        {
            dialogPropertiesDisableCallback?.Invoke();
            dialogPropertiesDisableCallback = null;
        }

        internal void SetCurrentNewDialogStyle(string dialogId)
        {
            if(blockChangeCallback)
                return;
            reference.Content.data.dialogID = dialogId;
            reference.Role.Canvas.HeadTrace.ChangeNewDialogStyle(reference.Content);
        }
    }
}
