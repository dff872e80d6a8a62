using UnityEngine;

/// <summary>
/// 并不表示一个文件,表示内删的文字集合
/// </summary>
public class ResourceContentText : ResourceContent
{

}
