/*
 * Builds textures in code for the picker UI: a horizontal hue strip, a white alpha ramp, a hue
 * ring on a transparent field, and a white, red and black square, plus a Standard-shader material.
 * Each method fills a new texture pixel by pixel and calls Apply to upload it.
 */
using UnityEngine;

/// <summary>
/// 生成渐变色的纹理图
/// </summary>
public class ColorTexture : MonoBehaviour {
	/// <summary>
	/// 生成色值纹理
	/// </summary>
	public static Texture2D CreateGradientTexture() {
		int width = 256;
		int height = 256;
		Texture2D texture = new Texture2D(width, height);

		Gradient gradient = new Gradient();
		GradientColorKey[] colorKeys = new GradientColorKey[8];
		for (int i = 0; i <= 7; i++) {
			// Eight keys sit at hue i/7 and position i/7, so keys 0 and 7 are both red (hue 0 and
			// hue 1), and the strip ends on the colour it starts with.
			colorKeys[i] = new GradientColorKey(Color.HSVToRGB((float)i / 7, 1, 1), (float)i / 7);
		}
		gradient.SetKeys(colorKeys, new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		//生成渐变色并设置为纹理
		for (int y = 0; y < height; y++) {
			Color[] c = new Color[width];
			for (int x = 0; x < width; x++) {
				// Dividing by width rather than width-1 makes column 255 sample 255/256, just
				// short of the last key; every row is identical.
				float lerp = (float)x / width;
				c[x] = gradient.Evaluate(lerp);
			}
			texture.SetPixels(0, y, width, 1, c);
		}

		texture.wrapMode = TextureWrapMode.Clamp;
		texture.Apply();

		return texture;
	}

	/// <summary>
	/// 生成透明度纹理
	/// </summary>
	public static Texture2D CreateAlphaTexture() {
		int width = 256;
		int height = 256;
		Texture2D texture = new Texture2D(width, height);

		Gradient gradient = new Gradient();
		GradientColorKey[] colorKeys = new GradientColorKey[8];
		for (int i = 0; i <= 7; i++) {
			colorKeys[i] = new GradientColorKey(Color.white, (float)i / 7);
		}
		// The colour stays white while alpha rises linearly from 0 at the left edge to 1 at the
		// right.
		gradient.SetKeys(colorKeys, new GradientAlphaKey[] { new GradientAlphaKey(0, 0), new GradientAlphaKey(1, 1) });
		//生成渐变色并设置为纹理
		for (int y = 0; y < height; y++) {
			Color[] c = new Color[width];
			for (int x = 0; x < width; x++) {
				float lerp = (float)x / width;
				c[x] = gradient.Evaluate(lerp);
			}
			texture.SetPixels(0, y, width, 1, c);
		}

		texture.wrapMode = TextureWrapMode.Clamp;
		texture.Apply();

		return texture;
	}

	/// <summary>
	/// 生成颜色选择器的图片
	/// </summary>
	public static Texture2D CreateGenerateCircleTexture() {
		int size = 512;
		Color borderColor = Color.white;       // 圆圈的颜色h
		Color backgroundColor = Color.black;
		Texture2D texture = new Texture2D(size, size);

		for (int y = 0; y < size; y++) {
			// Pixel indices map to -1..1 and both axes are negated, so x=0 gives u=1 and y=0 gives
			// v=1.
			for (int x = 0; x < size; x++) {
				// 将像素坐标转换到范围[-1, 1]内
				float u = -((float)x / size * 2 - 1);
				float v = -((float)y / size * 2 - 1);

				// 计算角度
				float angle = Mathf.Atan2(v, u);

				// 计算当前位置到中心的距离
				float distance = Mathf.Sqrt(u * u + v * v);

				//圆的透明度
				float alpha = 1;
				// 计算透明度
				if (distance < 0.81f) {
					// Between 0.8 and 0.81 alpha fades in, so distance 0.805 gives 0.5; inside 0.8
					// the pixel is fully transparent.
					if (distance > .8f) {
						alpha = (distance - 0.8f) / 0.01f;
					} else {
						alpha = 0;
					}
				} else if (distance > .99f) {
					// Between 0.99 and 1 alpha fades out the same way, and beyond radius 1 the
					// corners stay transparent, which leaves full alpha only from 0.81 to 0.99.
					if (distance < 1f) {
						alpha = (1 - distance) / 0.01f;
					} else {
						alpha = 0;
					}
				}
				// 根据角度计算HSV颜色索引
				Color color = Color.HSVToRGB((angle + Mathf.PI) / (2 * Mathf.PI), 1, alpha);
				// The hue above is (angle+π)/2π, which turns Atan2's -π..π into 0..1: pixel x=0,
				// y=256 gives u=1, v=0, angle 0 and hue 0.5. Alpha is used as both HSV value and
				// final alpha, so the faded edges also darken.
				color = new Color(color.r, color.g, color.b, alpha);
				texture.SetPixel(x, y, color);
			}
		}
		texture.Apply();
		return texture;
	}

	/// <summary>
	/// 获取二维渐变色面板
	/// </summary>
	/// <returns></returns>
	public static Texture2D CreateSolidColorRectTexture() {
		int textureSize = 150;
		Color topLeftColor = Color.white;
		Color topRightColor = Color.black;
		Color bottomLeftColor = Color.red;
		Color bottomRightColor = Color.black;

		Texture2D texture = new Texture2D(textureSize, textureSize);

		for (int y = 0; y < textureSize; y++) {
			for (int x = 0; x < textureSize; x++) {
				float t_x = (float)x / (textureSize - 1);
				float t_y = (float)y / (textureSize - 1);

				// Despite the names, topColor blends white to red across x and bottomColor is
				// black throughout. The y lerp puts that black on row 0 and the white-to-red blend
				// on row 149, since Texture2D rows count from the bottom, so (149,149) is red and
				// (0,149) is white.
				Color topColor = Color.Lerp(topLeftColor, bottomLeftColor, t_x);
				Color bottomColor = Color.Lerp(topRightColor, bottomRightColor, t_x);
				Color finalColor = Color.Lerp(bottomColor, topColor, t_y);

				texture.SetPixel(x, y, finalColor);
			}
		}

		texture.Apply();
		return texture;
	}

	/// <summary>
	/// 创建标准着色器材质
	/// </summary>
	/// <returns></returns>
	public static Material CreateSolidColorRectMaterial() {
		Material material = new Material(Shader.Find("Standard"));
		return material;
	}
}
