/*
 * Contract for restoring a custom view rectangle on request.
 */
using UnityEngine;

public interface IEvravelAssetPanelCustomViewRect
{
	void RestoreViewRect();
}
