/*
 * Clears a RenderTexture's color and depth to a given color, then restores the previously active
 * color and depth buffers.
 */
using UnityEngine;

internal static class UnityExtension
{
	public static void Clear(this RenderTexture texture, Color color)
	{
		var backUpColorBuffer = Graphics.activeColorBuffer;
		var backUpDepthBuffer = Graphics.activeDepthBuffer;
		Graphics.SetRenderTarget(texture);
		GL.Clear(true, true, color);
		Graphics.SetRenderTarget(null);
		Graphics.SetRenderTarget(backUpColorBuffer, backUpDepthBuffer);
	}
}
