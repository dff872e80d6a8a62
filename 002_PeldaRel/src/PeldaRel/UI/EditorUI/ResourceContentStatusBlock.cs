/*
 * Holds serialized references to the download and preview buttons and to the business, vip,
 * grey-mask and outline graphics of an asset status block.
 */
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.UI;

using PeldaRel.Common;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceContentStatusBlock : MonoBehaviour
    {
        [SerializeField] private Button download;
        [SerializeField] private Button preview;
        [SerializeField] private Graphic businessIcon;
        [SerializeField] private Graphic vipAssetIcon;
        [SerializeField] private Graphic greyMask;
        [SerializeField] private Graphic outline;

        public static ResourceContentStatusBlock Create(AnimizAssetInfo info, Transform parent)
        {
            // Loads the prefab from the UI resource path.
            var prb = ResMgr.Load<ResourceContentStatusBlock>(@"UI\ResourceContentStatusBlock");


            return default;
        }
    }
}
