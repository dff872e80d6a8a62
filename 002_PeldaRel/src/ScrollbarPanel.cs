/*
 * Links a scrollbar and scroll events to the list. Dragging the bar sets the list's progress,
 * scrolling shifts it by pixels and moves the bar to match, and the bar's size is updated whenever
 * the content height changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarPanel : PeldaRel.UI.TTS.InteracScrollTable {

	[SerializeField]
	private EconomizeListView content;

	[SerializeField]
	private Scrollbar scrollbar;

	float lastContentHash = 0;

	protected override void Start() {
		base.Start();
		//初始化滑块和滚动事件
		this.scrollbar.onValueChanged.AddListener(DrawBarValue);
		onScrollChanged.AddListener(OnDrawBar);
	}
	protected  void Update() {
		//数据改变才会刷新
		float v = content.AllHeight.GetHashCode();
		if (lastContentHash != v) {
			lastContentHash = v;
			RefreshBar();
		}
	}
	/// <summary>
	/// A view of 400 over content of 1000 gives a bar size of 0.4.
	/// </summary>
	private void RefreshBar() {
		// 根据滚动面板的高度和内容的高度计算滑块的大小
		scrollbar.size = content.ShowHeight / content.AllHeight;

	}

	/// <summary>
	/// 滑块-UI滚动方法数值改变
	/// </summary>
	/// <param name="value"></param>
	private void DrawBarValue(float value) {
		content.Progress = value;
	}
	/// <summary>
	/// 滚动事件
	/// </summary>
	/// <param name="scrollDelta"></param>
	private void OnDrawBar(float scrollDelta) {
		content.OverlayProgressPx((int)scrollDelta);
		scrollbar.value = content.Progress;
	}
}
