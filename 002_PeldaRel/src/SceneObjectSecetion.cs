/*
 * Controls outline effects for the renderers under one game object. CheckOutlineComponent gathers
 * the renderers, obtains an OutlineRegister through RawComponent for each enabled one, tints it
 * blue and caches the array. ActiveOutline and DeactiveOutline then switch the cached registers on
 * or off. Start forces a full rescan.
 */
using UnityEngine;
using Knife.PostProcessing;

public class SceneObjectSecetion : MonoBehaviour
{
    OutlineRegister[] outlines;
    void Start()
    {
        CheckOutlineComponent(true);
    }
    public void CheckOutlineComponent(bool forceUpdate = false)
    {
        // Without forceUpdate a non-empty cache is reused, so renderers added later are missed
        // until a forced rescan.
        if (forceUpdate == false && outlines != null && outlines.Length > 0)
        {
            return;
        }

        var renderers = GetComponentsInChildren<Renderer>();
        outlines = new OutlineRegister[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            var r = renderers[i];
            // A disabled renderer leaves a null slot in the array, and updateOutlineState skips
            // it.
            if (r.enabled)
            {
                outlines[i] = r.RawComponent<OutlineRegister>();
                outlines[i].OutlineTint = new Color(0, .5f, 1f);
                outlines[i].SetDirty();
            }
        }
    }


    internal void ActiveOutline()
    {
        updateOutlineState(true);
    }

    internal void DeactiveOutline()
    {
        updateOutlineState(false);
    }

    private void updateOutlineState(bool state)
    {
        var count = outlines.Length;
        for (int i = 0; i < count; i++)
        {
            if (!outlines[i])
            {
                continue;
            }
            outlines[i].enabled = state;
            outlines[i].SetDirty();
        }
    }
}
