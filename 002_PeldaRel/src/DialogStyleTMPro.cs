/*
 * Implements DialogStyle on a TMP_Text and two UI Graphics. Text properties map straight onto the
 * text component, and the background colour is written to both the background and the trail image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;

public class DialogStyleTMPro : DialogStyle
{
    [SerializeField]
    private Graphic background;

    [SerializeField]
    private Graphic trailImage;

    [SerializeField]
    private TMP_Text txtComponent;

    /// <summary>
    /// Caches the FontInfo last passed to SetTextFont, because the text component holds only the
    /// created font asset.
    /// </summary>
    private FontInfo fontInfo;

    internal override FontInfo GetTextFont()
    {
        // Before any SetTextFont, the base is called only for its log, and the unset field is
        // returned.
        if (fontInfo == null)
        {
            base.GetTextFont();
        }
        return fontInfo;
    }

    internal override void SetTextFont(FontInfo fontInfo)
    {
        this.fontInfo = fontInfo;
        txtComponent.font = VisionFontCenter.CreateFontByFontRefer(fontInfo.FontFile);
    }

    internal override float GetTextSize()
    {
        return txtComponent.fontSize;
    }

    internal override void SetTextSize(float size)
    {
        txtComponent.fontSize = size;
    }

    internal override void SetTextColor(Color obj)
    {
        txtComponent.color = obj;
    }

    internal override Color GetTextColor()
    {
        return txtComponent.color;
    }

    internal override PeldaRel.Datas.FontStyle GetTextStyle()
    {
        return txtComponent.fontStyle.convertTMPro();
    }

    internal override void SetTextStyle(PeldaRel.Datas.FontStyle fontStyle)
    {
        // The setter casts the numeric value directly, while GetTextStyle converts back through
        // convertTMPro.
        txtComponent.fontStyle = (TMPro.FontStyles)fontStyle;
    }

    internal override void SetBackgroundColor(Color obj)
    {
        background.color = obj;
        trailImage.color = obj;
    }

    internal override Color GetBackgroundColor()
    {
        return background.color;
    }
}
