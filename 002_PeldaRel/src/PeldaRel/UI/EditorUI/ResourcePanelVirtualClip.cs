/*
 * Record for one slot of a virtualized list: its asset, index, anchored position and size, all
 * four printed by ToString.
 */
using Evravel.AnimizRest;
using UnityEngine;

namespace PeldaRel.UI.EditorUI
{
	public class ResourcePanelVirtualClip<T> where T : AnimizAssetInfo
	{
		public Vector2 anchorPosition;
		public Vector2 SizeDelta;
		public T Asset;
		internal int Index;

		public override string ToString()
		{
			return string.Format("{0}. ({1} , {2}) , Name = {3}",
								 this.Index, this.anchorPosition, this.SizeDelta, this.Asset?.name);
		}
	}
}
