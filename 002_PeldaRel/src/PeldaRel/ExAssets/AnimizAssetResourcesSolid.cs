using Evravel.AnimizRest;

namespace PeldaRel.ExAssets
{
    /// <summary>
    /// A resource panel entry whose assets come from the asset service, by asset type.
    /// </summary>
    public class AnimizAssetResourcesSolid : mResources
    {
        public EvravelAssetType type;

        public AnimizAsset Asset => AnimizRequest.GetCode(type);
    }
}
