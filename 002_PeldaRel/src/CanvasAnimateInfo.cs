/*
 * Obsolete-as-error animation info type holding only a name; any use of it fails to compile.
 */
using System;
using UnityEngine;

[Obsolete("这只是个单纯的动画数据信息没有任何意义, 使用icanim_xx替代", true)]
public class CanvasAnimateInfo : ICanvasAnimate
{
	public string Name;
}
