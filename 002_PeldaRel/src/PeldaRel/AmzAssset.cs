using Evravel.AnimizRest;
using PeldaRel.ExAssets;

namespace PeldaRel
{
    /// <summary>
    /// A resource-panel tab of an editor whose items come from the asset service by asset type;
    /// AssetTypeCode is the service's category code of the tab; CustomPrefab: its items are drawn
    /// with its own prefab.
    /// </summary>
    public class AmzAssset : AnimizAssetResourcesSolid
    {
        public string AssetTypeCode;

        public bool AllowSearch = true;

        public bool CustomPrefab;
    }

    /// <summary>
    /// A tab whose assetid is the service's category code of its new items.
    /// </summary>
    public class AmzAsssetCustom : AmzAssset
    {
        public string assetid;
    }

    /// <summary>
    /// The map tab of the stage editor: scene maps, loaded by the "3dmap" loader.
    /// </summary>
    public class AmzMapAssset : AmzAssset
    {
        public AmzMapAssset()
        {
            Name = "地图";
            Icon = "3d-map";
            AssetID = "3dmap";
            type = EvravelAssetType.MAP;
        }
    }
}
