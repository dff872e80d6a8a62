/*
 * Supplies the texture shown as a preview during drag and drop.
 */
using UnityEngine;

public interface IObjectPreviewTextureProvider
{
	Texture GetDragDropPreviewTexture();
}
