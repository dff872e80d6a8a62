using UnityEngine;

#if UNITY_EDITOR
using YamlDotNet.Serialization;
using UnityEditor;
#endif

public class VisionAsset
{
    public string Name;
    public string GUID;

    public virtual Texture thumbnail { get; }
}

public class VisionAsset<T> : VisionAsset
{
    public T sampleInstance;
    public Texture2D CustomThumbnail { get; set; }

    public override Texture thumbnail => CustomThumbnail;
}
