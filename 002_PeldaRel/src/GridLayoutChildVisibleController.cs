/*
 * Default visibility and sort order for a grid child, taken from its active state and sibling
 * position.
 */
using UnityEngine;


/// <summary>
/// 自定义子级的访问控件
/// </summary>
public class GridLayoutChildVisibleController : MonoBehaviour
{
    public virtual int SortIndex => transform.GetSiblingIndex();
    public virtual bool Visible => gameObject.activeInHierarchy;

    internal virtual void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
