/*
 * Supplies properties for a panel identified by PannelIdentity, with hooks for when the panel
 * activates and deactivates.
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public interface IPropertiesProvider
    {
        public string PannelIdentity { get; }
        public ExIProperty[] GetProperties();
        public void OnPropertiesPanelActive();
        public void OnPropertiesPanelDeactive();
    }
}
