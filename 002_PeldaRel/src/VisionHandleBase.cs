/*
 * Shows a handle's interaction state by tinting the MeshRenderers on this object and its children:
 * Start gathers them and applies the normal color, then OnEnter, OnHold, OnRelease and OnDisabled
 * each switch every renderer to their matching color.
 */
using UnityEngine;

public class VisionHandleBase : MonoBehaviour
{
    public SnapAxis axis;

    public Color normal;
    public Color entered;
    public Color hold;
    public Color disabled;
    MeshRenderer[] renderers;

    protected virtual void Start()
    {
        // The state methods iterate this array, so they depend on Start having run.
        renderers = GetComponentsInChildren<MeshRenderer>();
        OnRelease();
    }

    public void OnEnter()
    {
        foreach (var r in this.renderers)
        {
            r.material.color = this.entered;
        }
    }

    public void OnHold()
    {
        foreach (var r in this.renderers)
        {
            r.material.color = this.hold;
        }
    }

    public void OnRelease()
    {
        foreach (var r in this.renderers)
        {
            r.material.color = this.normal;
        }
    }

    public void OnDisabled()
    {
        foreach (var r in this.renderers)
        {
            r.material.color = this.disabled;
        }
    }
}
