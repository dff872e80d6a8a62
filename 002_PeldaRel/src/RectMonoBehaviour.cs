/*
 * Gives a UI component lazy, cached access to its own RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RectMonoBehaviour : UIBehaviour
{
    private RectTransform m_Rect;
    public RectTransform Rect
    {
        get
        {
            // Unity's bool check also re-fetches after a destroyed cache; the as-cast yields null
            // on a plain Transform.
            if (!m_Rect)
            {
                m_Rect = transform as RectTransform;
            }
            return m_Rect;
        }
    }
}
