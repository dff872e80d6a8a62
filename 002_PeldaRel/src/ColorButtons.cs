/*
 * Drives a row of five tint buttons from one base colour and a shared intensity. Each button's
 * press reports its own step, which is added to the intensity; Refresh then sends the HDR-scaled
 * colour to every button, and each button scales it again by its own step.
 */
using System;
using UnityEngine;

/// <summary>
/// 表情编辑滑块按钮
/// </summary>
public class ColorButtons : MonoBehaviour {

	//颜色组件给Image和表情编辑
	[SerializeField]
	Color color;

	//强度
	[SerializeField]
	float m_intensity;
	public float Intensity { get => m_intensity; set => m_intensity = value; }

	//五个按钮
	[SerializeField]
	SubColorButton leftTowButton; 
	[SerializeField]
	SubColorButton leftOneButton; 
	[SerializeField]
	SubColorButton centerButton; 
	[SerializeField]
	SubColorButton rightOneButton; 
	[SerializeField]
	SubColorButton rightTwoButton; 

	void Start() {
		leftTowButton.onClick = OnButtonClick;
		leftOneButton.onClick = OnButtonClick;
		centerButton.onClick = OnButtonClick;
		rightOneButton.onClick = OnButtonClick;
		rightTwoButton.onClick = OnButtonClick;

		SetColor(color);
	}

	public void SetColor(Color color) {
		this.color = color;
		Refresh();
	}

	public void SetIntensity(float intensity) {
		m_intensity = intensity;
		Refresh();
	}

	void OnButtonClick(float value) {
		m_intensity += value;
		// Keeps the intensity within -10..10, so at 9.5 a +1 step gives 10, not 10.5.
		m_intensity = Math.Max(-10, Math.Min(10, m_intensity));
		Refresh();
	}

	void Refresh() {
		Color colors = ColorTool.HDR(color, m_intensity);
		leftTowButton.SetColor(colors);
		leftOneButton.SetColor(colors);
		centerButton.SetColor(colors);
		rightOneButton.SetColor(colors);
		rightTwoButton.SetColor(colors);
	}
}
