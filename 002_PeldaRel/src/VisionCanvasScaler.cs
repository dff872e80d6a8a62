using System;
using UnityEngine;

#nullable enable
/// <summary>
/// 没啥参考意义代码, 全废代码, 史山代码, 屎一样的代码, 全是屎....
/// </summary>
[Obsolete("这是以前的UI缩放方案,现在弃用, 改用program中的ui缩放策略去更新内容")]
public class VisionCanvasScaler : MonoBehaviour
{
    /// <summary>
    /// 与Canvas作用域挂载, 每个画布trans, 都能做设备尺寸的缩放, 由于与其他对象不同的ui缩放策略, 在早期, 但是这边委会了一个类, 用browser做了scale框架统一
    /// 使其uibrowser也能拥有scale框架统一
    /// 加字段and get but 不摘掉
    /// </summary>

    private static VisionCanvasScaler? scaler;

    private RectTransform? realUIRect;

    private void Start()
    {
        scaler = this;
    }

    private void OnDestroy() => scaler = null;

    public void SetScaler(float value)
    {
        if (scale != value)
        {
            scale = value;
        }
    }

    /// <summary>
    /// When a scaler exists and its scale is exactly 1, Scale (always 1) is returned instead; with
    /// no scaler the result is 1.
    /// </summary>
    public static float StaticScale => scaler ? scaler!.scale == 1 ? Scale : scaler.scale : 1;

    public static RectTransform? targetTransform => scaler ? scaler!.transform as RectTransform : default;

    public static float Scale
    {
        get
        {
            return 1;
        }
    }

    float scale = 1;
}
