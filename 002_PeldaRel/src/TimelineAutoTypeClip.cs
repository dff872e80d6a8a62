/*
 * A pooled timeline clip view that draws a ClipRange and hands properties-panel behaviour to an
 * optional IPropertiesProvider. SetItem stores the range and redraws it through SetClip. Delete
 * returns the view to the owning TimelineAutoType, so SetParent must run before it. Without a
 * provider, GetProperties logs and returns null, and PannelIdentity falls back to the base value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;
using PeldaRel.Timelines;
using PeldaRel.EditorUI;

using ExAsset;

using static PeldaRelEditor;


public class TimelineAutoTypeClip : TimelineEditorable_Clip, IObjectPoolObject
{
    [SerializeField]
    private Image iconField;

    [SerializeField]
    private Text txtField;

    private IPropertiesProvider provider;

    public override ClipRange Clip => Reference;

    public ClipRange Reference { get; private set; }

    TimelineAutoType parent;

    public override void Delete()
    {
        parent.Delete(this);
    }

    public override ExIProperty[] GetProperties()
    {
        if (this.provider != null)
        {
            return provider.GetProperties();
        }

        EvravelDebug.Log(".NotImplementedException();");
        return null;
    }

    public override string PannelIdentity
    {
        get
        {
            if (provider != null)
            {
                return provider.PannelIdentity;
            }
            return base.PannelIdentity;
        }
    }

    public override void OnPropertiesPanelDeactive()
    {
        provider?.OnPropertiesPanelDeactive();
    }

    /// <summary>
    /// 检查器面板被激活时会回调这里
    /// </summary>
    public override void OnPropertiesPanelActive()
    {
        provider?.OnPropertiesPanelActive();
    }

    public void SetItem(ClipRange clip)
    {
        Reference = clip;
        Refresh();
    }

    public void SetPropertiesProvider(IPropertiesProvider provider)
    {
        this.provider = provider;
    }

    public void SetIcon(Sprite sp)
    {
        iconField.sprite = sp;
        if (sp)
        {
            // Native size is applied only for a real sprite; a null sprite clears the image but
            // leaves its size unchanged.
            iconField.SetNativeSize();
        }
    }

    public void SetText(string txt)
    {
        txtField.text = txt;
        // The GameObject name takes the text as shortened by VisionHelper.Ellipsis, with 10 as the
        // limit.
        this.name = VisionHelper.Ellipsis(txt, 10);
    }

    public void SetMainColor(Color style)
    {
        SetColor(style);
    }

    public void Refresh()
    {
        // Redraws from the stored Reference, which lets the parent row refresh every displayed
        // view after ranges change.
        SetClip(Reference);
    }

    internal void SetParent(TimelineAutoType timeline)
    {
        parent = timeline;
    }

    public void OnInstantiate()
    {
        EvravelDebug.NotImplementedException();
    }
}
