using Evravel.AnimizRest;

namespace PeldaRel.ExAssets
{
    /// <summary>
    /// A resource panel entry whose assets come from the asset service, by asset type, or by the
    /// service's code of the tab where it has one (the whiteboard and filter tabs).
    /// </summary>
    public class AnimizAssetResourcesSolid : mResources
    {
        public EvravelAssetType type;

        public AnimizAsset Asset => this is AmzAssset tab && !string.IsNullOrEmpty(tab.AssetTypeCode) ? new AnimizAsset(tab.AssetTypeCode) : AnimizRequest.GetCode(type);
    }
}
