using System.Collections.Generic;
using UnityEngine;
using PeldaRel;

/// <summary>
/// 场景中由源文件导入的物体: 记住它的源文件, 提供射线检测的部件和源文件的MD5
/// </summary>
public class ExposedTransform : MonoBehaviour
{
    /// <summary> 导入时使用的源文件 </summary>
    public string File;

    /// <summary> 挂在此物体及其子物体上的射线检测部件 </summary>
    internal IEnumerable<IVisionRaycastObject> myColliders => GetComponentsInChildren<VisionRaycastComponent>();

    /// <summary> 源文件的MD5, 文件不存在时为空字符串 </summary>
    public string GetSourceMD5()
    {
        return DependencyLibrary.GetMD5ForFile(File);
    }
}
