/*
 * A tint button with a fixed intensity step. On press it reports that step through onClick, and
 * SetColor shows the given colour scaled by 2 to the power of the step, so a step of -1 halves it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

/// <summary>
/// 子类按钮
/// </summary>
public class SubColorButton : Interactable {
	//颜色参数
	[SerializeField]
	Color color;
	//数值
	[SerializeField]
	float intensity;
	//Image装载层
	[SerializeField]
	Image backgroundColor;

	//数据
	public Action<float> onClick;


	protected override void Start() {
		onGraphicStateChanged.AddListener(DrawState);
		SetColor(color);
	}
	//状态改变
	void DrawState(GraphicState state) {
		switch (state) {
			case GraphicState.Press:
			onClick?.Invoke(intensity);
			break;
		}
	}
	//颜色装填改变
	public void SetColor(Color color) {
		this.color = color;
		Color colors = ColorTool.HDR(color, intensity);
		backgroundColor.color = colors;
	}
}
