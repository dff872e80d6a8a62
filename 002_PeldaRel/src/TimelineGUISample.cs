/*
 * Abstract base for a timeline track whose Interactable flag drives its visuals and input. Setting
 * the flag, and Awake, call enableInteractable or disableInteractable. These switch the
 * CanvasGroup's raycast blocking and interactivity, recolor the lock graphic and call the
 * background hooks that subclasses override. If timelineGroup is unassigned, it is fetched from
 * this object through RawComponent on first use. SendEveryClickMessage and the background hooks do
 * nothing here.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TimeLineGUISample : MonoBehaviour
{
    public int                           timelineID;
    [SerializeField] private UnityEngine.UI.Graphic lockGraphic;
	/// <summary>
	/// Index 0 (grey) is applied while interactable and index 1 (blue) while locked, so the array
	/// needs at least two entries.
	/// </summary>
	[SerializeField][Tooltip("lock colors for lock or unlock.")] private Color[] colors = new Color[] { new Color { r = 0.5882f, g = 0.5882f, b = 0.5882f, a = 1f }, new Color { r = 0f, g = 0.45f, b = 0.95f, a = 1f } };
    [SerializeField] private bool m_Interactable = true;
    [SerializeField] UnityEngine.UI.Graphic greyMask;
    [Tooltip("container")][SerializeField] private CanvasGroup timelineGroup;

    /// <summary>
    /// 轨道是否可操作
    /// </summary>
    public bool Interactable
    {
        get
        {
            return m_Interactable;
        }
        set
        {
            // Reapplies the state even when the value did not change.
            m_Interactable = value;
            onChildItemInteractableChanged();
        }
    }

    /// <summary>
    /// Applies the serialized flag at load so the visuals match it before any setter call.
    /// </summary>
    protected virtual void Awake()
    {
        onChildItemInteractableChanged();
    }

    /// <summary>
    /// 轨道可操作性的改变。
    /// </summary>
    private void onChildItemInteractableChanged()
    {
        if (m_Interactable)
        {
            enableInteractable();
        }
        else
        {
            disableInteractable();
        }
    }

    /// <summary>
    /// Only stores the graphic; its color changes at the next state change.
    /// </summary>
    protected virtual void setMaskGgraphic(MaskableGraphic graphic)
    {
        lockGraphic = graphic;
    }

    protected virtual void enableInteractable()
    {
        if(!timelineGroup)
        {
            timelineGroup = this.RawComponent<CanvasGroup>();
        }
        // Blocks raycasts together with interactivity, so a locked track also ignores pointer
        // hits.
        timelineGroup.blocksRaycasts = timelineGroup.interactable = true;
        if (lockGraphic)
            lockGraphic.color = colors[0];
        SetGreyMask(false);
        SetBackgroundClear();
    }

    protected virtual void disableInteractable()
    {
        if (!timelineGroup)
        {
            timelineGroup = this.RawComponent<CanvasGroup>();
        }

        timelineGroup.blocksRaycasts = timelineGroup.interactable = false;
        if (lockGraphic)
            lockGraphic.color = colors[1];
        SetGreyMask(true);
        SetBackgroundGrey();
    }

    private void SetGreyMask(bool v)
    {
        if(greyMask)
        {
            greyMask.enabled = false;
        }
    }

    protected virtual void SetBackgroundClear()
    {

    }

    protected virtual void SetBackgroundGrey()
    {
    }

    public virtual void SendEveryClickMessage()
    {

    }
}
