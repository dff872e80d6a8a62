/*
 * Base through which DialogRoleText.UpdateProperties applies font, size, text colour, style and
 * background without touching the text component itself. DialogStyleTMPro implements it for
 * TextMeshPro. Each of those five properties has a getter and setter pair.
 */
using UnityEngine;
using PeldaRel.Datas;

/// <summary>
/// Base style: each member logs through EvravelDebug.NotImplementedException, and getters return a
/// placeholder value. Subclasses override the members they support.
/// </summary>
public class DialogStyle : MonoBehaviour
{
    /// <summary>
    /// Base getter placeholders are FontInfo.Default, size 0, white text, Normal style and grey
    /// background.
    /// </summary>
    internal virtual FontInfo GetTextFont()
    {
        EvravelDebug.NotImplementedException();
        return FontInfo.Default;
    }

    /// <summary>
    /// Base setters only log, so the value passed in is discarded.
    /// </summary>
    internal virtual void SetTextFont(FontInfo fontInfo)
    {
        EvravelDebug.NotImplementedException();
    }

    internal virtual float GetTextSize()
    {
        EvravelDebug.NotImplementedException();
        return 0f;
    }

    internal virtual void SetTextSize(float size)
    {
        EvravelDebug.NotImplementedException();
    }

    internal virtual Color GetTextColor()
    {
        EvravelDebug.NotImplementedException();
        return Color.white;
    }

    internal virtual void SetTextColor(Color color)
    {
        EvravelDebug.NotImplementedException();
    }

    internal virtual PeldaRel.Datas.FontStyle GetTextStyle()
    {
        EvravelDebug.NotImplementedException();
        return PeldaRel.Datas.FontStyle.Normal;
    }

    internal virtual void SetTextStyle(PeldaRel.Datas.FontStyle fontStyle)
    {
        EvravelDebug.NotImplementedException();
    }

    internal virtual Color GetBackgroundColor()
    {
        EvravelDebug.NotImplementedException();
        return Color.grey;
    }

    internal virtual void SetBackgroundColor(Color color)
    {
        EvravelDebug.NotImplementedException();
    }
}
