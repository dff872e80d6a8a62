/*
 * Converts between a plain colour with a power-of-two exponent and an HDR colour whose channels
 * may go above 1.
 */
using UnityEngine;

/// <summary>
/// HDR实现实现RGB大于2
/// </summary>
public class ColorTool {
	/// <summary>
	/// 降低像素
	/// </summary>
	public static Color HDR(Color color,out float intensity) {
		intensity = 0;
		float maxV = Mathf.Max(new float[] { color.r, color.g, color.b });
		// Runs only when a channel is above 1. For example, (3,1.5,0) is scaled so its largest
		// channel is 0.75, quantized to 255 steps, and gets an intensity of log2(3/0.749), about
		// 2.
		if ((int)(maxV * 255) > 255) {
			float scale = maxV / 0.75f;
			Color reSetColor = color / scale;
			float r = (int)(reSetColor.r * 255) / 255f;
			float g = (int)(reSetColor.g * 255) / 255f;
			float b = (int)(reSetColor.b * 255) / 255f;
			reSetColor = new Color(r, g, b);
			scale = maxV / Mathf.Max(new float[] { r, g, b });
			intensity = Mathf.Log(scale, 2);
			return reSetColor;
		}
		return color;
	}

	/// <summary>
	/// 提升像素
	/// </summary>
	public static Color HDR(Color rgb,float intensity) {
		intensity = Mathf.Clamp(intensity, -1024f, 1024f);
		// An intensity of 1 doubles each channel and -1 halves it.
		float v = Mathf.Pow(2f, intensity);
		Color color = rgb * v;
		color.a = 1;
		return color;
	}
}
