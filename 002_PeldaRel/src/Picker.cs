/*
 * Holds the picker widgets. The alpha and hue sliders each draw a generated texture on a copied
 * material and report slider changes through RefreshData. There is also a tinted band, a square
 * whose material takes a hue, and a ring that passes the handle's angle as a hue to that square.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 透明度条拾取器
/// </summary>
public class AlphaPickerBand : MonoBehaviour {
	//透明度的拾取
	[SerializeField]
	Image band;
	//透明度的滑块
	[SerializeField]
	Slider slider;
	float m_alphaValue = 1; // 透明度值
	/// <summary>
	/// Writing slider.value makes the slider fire onValueChanged when the value differs, so setting
	/// AlphaValue also runs DrawValue and RefreshData.
	/// </summary>
	public float AlphaValue { get => m_alphaValue; set { m_alphaValue = value; slider.value = m_alphaValue; } }
	//刷新数据系统
	public Action<float> RefreshData;

	void Start() {
		CreateTexture();
		slider.value = AlphaValue;
		this.slider.onValueChanged.AddListener(DrawValue);
	}

	void CreateTexture() {
		Texture2D texture = ColorTexture.CreateAlphaTexture();
		// Copies the band's material so the new texture does not alter the shared one.
		Material material = new Material(band.material);
		material.mainTexture = texture;
		band.material = material;
	}

	//刷新数据
	void DrawValue(float value) {
		// Handlers run before the stored value updates, so reading AlphaValue inside a handler
		// gives the previous value.
		RefreshData?.Invoke(value);
		m_alphaValue = value;
	}
}

/// <summary>
/// 颜色条拾取器
/// </summary>
public class ColorBand : MonoBehaviour {
	//RGB的强度
	[SerializeField]
	float intensity;
	//Image的颜色
	[SerializeField]
	Color color;
	//Image的主体
	[SerializeField]
	Image band;

	/// <summary>
	/// 设置RGB的强度
	/// </summary>
	public void SetIntensity(float value) {
		intensity = value;
		RefreshBand();
	}
	/// <summary>
	/// 设置RGB的颜色
	/// </summary>
	public void SetColor(Color color) {
		this.color = color;
		RefreshBand();
	}
	/// <summary>
	/// 刷新显示颜色
	/// </summary>
	void RefreshBand() {
		Color colors = new Color();
		colors.r = this.color.r;
		colors.g = this.color.g;
		colors.b = this.color.b;
		// Intensity controls opacity: -5 gives 0, 0 gives 0.5 and 5 gives 1.
		colors.a = intensity/10 + 0.5f;
		band.color = colors;
	}
}

/// <summary>
/// 滑动条拾取器
/// </summary>
public class ColorPickerBand : MonoBehaviour {
	//显示的父物体
	[SerializeField]
	Image band;
	//具体装载的类
	[SerializeField]
	Slider slider;
	//拾取的数值
	float m_colorValue = -1; // 颜色值0~1
	public float ColorValue { get => m_colorValue; set { m_colorValue = value; slider.value = m_colorValue; } }
	public Action<float> RefreshData;

	void Start() {
		CreateTexture();
		this.slider.onValueChanged.AddListener(DrawValue);
	}

	void CreateTexture() {
		//调用shader内作画
		Texture2D texture = ColorTexture.CreateGradientTexture();
		Material material = new Material(band.material);
		material.mainTexture = texture;
		band.material = material;
	}

	//刷新数据
	void DrawValue(float value) {
		RefreshData?.Invoke(value);
		m_colorValue = value;
	}
}

/// <summary>
/// 颜色矩形拾取器--HSV方坐标
/// </summary>
public class ColorPickerRect : MonoBehaviour {
	[SerializeField]
	Image rect;
	[SerializeField]
	Color color;
	[SerializeField]
	Material material;

	//参数
	public void SetColor(float value) {
		// Sets the shader's _Hue float on the assigned material; the ring sends values from 0 to
		// 1.
		material.SetFloat("_Hue", value);
	}
}

/// <summary>
/// 颜色圆圈拾取器--HSV圆坐标
/// </summary>
public class ColorPickerRing : MonoBehaviour {
	//背景圆环
	[SerializeField]
	Image ring;
	//滑块设置
	[SerializeField]
	MoveBtn moveBtn;
	//颜色值
	[SerializeField]
	ColorPickerRect svRect;

	private void Start() {
		CreateTexture();
	}
	private void Update() {
		//主要是角度改变的时候受到影响，角度获取-取值
		if (angle != moveBtn.Angle) {
			// The cached angle starts at -1, outside the 0..360 the handle's Update produces, so
			// the first frame sends a hue. After that only changes are sent, and an angle of 90
			// sends 0.25.
			angle = moveBtn.Angle;
			svRect.SetColor(angle / 360);
		}
	}

	//角度的创建
	void CreateTexture() {
		Texture2D texture = ColorTexture.CreateGenerateCircleTexture();
		Material material = new Material(ring.material);
		material.mainTexture = texture;
		ring.material = material;
	}

	float angle = -1;
}
