using UnityEngine;

/// <summary>
/// A child of a GridLayoutCustom. visibleCtrl tells the layout whether the child shows and in which
/// order; the child registers itself with Parent.
/// </summary>
public class GridLayoutChildCustom : MonoBehaviour
{
    internal GridLayoutChildVisibleController visibleCtrl;

    private GridLayoutCustom m_Parent;

    /// <summary> The layout this child is under </summary>
    public GridLayoutCustom Parent
    {
        get
        {
            if (!m_Parent)
            {
                m_Parent = GetComponentInParent<GridLayoutCustom>();
            }
            return m_Parent;
        }
    }

    protected virtual void Start()
    {
    }
}
