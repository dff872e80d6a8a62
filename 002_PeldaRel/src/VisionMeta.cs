/// <summary>
/// 图像元信息
/// </summary>
public struct VisionMeta
{
    /// <summary>
    /// Plain struct, so copies do not share later property changes.
    /// </summary>
    public string objectId { get; set; }
    public string objectUri { get; set; }
    public string objectType { get; set; }
    /// <summary>
    /// 放置数据
    /// </summary>
    public object target { get; set; }

}
