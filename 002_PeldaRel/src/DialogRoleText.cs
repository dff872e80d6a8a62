/*
 * TextMeshPro dialog bubble that applies a DialogRoleStylePreset through its DialogStyle, sizes
 * its RectTransform to the text, and swaps scale animation components. SetText and SetDirty both
 * end in RecomputeSize. SetDirty first pushes sourceContent.data through UpdateProperties, so
 * sourceContent must be set before it runs. Clicks are forwarded to onPointerClick.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using PeldaRel.Datas;

public class DialogRoleText : CharacterDialog, IPointerClickHandler, IEventSystemHandler
{
    [SerializeField]
    private TMP_Text txtComponent;

    public Vector2 sizeOffset = new Vector2(20f, 20f);

    internal UnityEvent onPointerClick = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        onPointerClick?.Invoke();
    }

    public override void SetText(string val)
    {
        txtComponent.text = val;
        RecomputeSize();
    }

    /// <summary>
    /// Width is at least 80 and is applied before preferredHeight is read, so the height reflects
    /// text laid out at that width; sizeOffset is then added to both. Example: preferred width 50
    /// and height 30 with the default offset give a size of (100, 50).
    /// </summary>
    protected virtual void RecomputeSize()
    {
        float preferredWidth = txtComponent.preferredWidth;
        if (preferredWidth < 80f)
        {
            preferredWidth = 80f;
        }
        Vector2 sizeDelta = base.Rect.sizeDelta;
        sizeDelta.x = preferredWidth;
        base.Rect.sizeDelta = sizeDelta;
        float preferredHeight = txtComponent.preferredHeight;
        sizeDelta.y = preferredHeight;
        base.Rect.sizeDelta = sizeDelta + sizeOffset;
    }

    /// <summary>
    /// Copies font, size, colours and style into the DialogStyle, then makes offset the
    /// localPosition and dialogLocalScale a uniform scale.
    /// </summary>
    internal virtual void UpdateProperties(DialogRoleStylePreset data)
    {
        Style.SetTextFont(data.FontInfo);
        Style.SetTextSize(data.fontSize);
        Style.SetTextColor(data.fontColor);
        Style.SetTextStyle(data.FontStyle);
        Style.SetBackgroundColor(data.dialogColor);
        base.Rect.localPosition = data.offset;
        base.Rect.localScale = Vector3.one * data.dialogLocalScale;
    }

    internal virtual void Refresh()
    {
        SetDirty();
    }

    internal void beginAnimate(CharacterDialogContent content)
    {
        DestroyOldComponentsImmediately();
        // The zoom-in grows toward the preset's dialogLocalScale, so content.data must not be
        // null.
        TransformScaleZoomIn transformScaleZoomIn = base.gameObject.AddComponent<TransformScaleZoomIn>();
        transformScaleZoomIn.MaximalSize = content.data.dialogLocalScale;
        transformScaleZoomIn.Init();
    }

    private void DestroyOldComponentsImmediately()
    {
        // DestroyImmediate removes the old animation scripts at once rather than at frame end, so
        // they are gone before the next one is added.
        CharacterAnimateScripts[] components = base.gameObject.GetComponents<CharacterAnimateScripts>();
        if (components != null && components.Length != 0)
        {
            int count = components.Length;
            for (int i = 0; i < count; i++)
            {
                Object.DestroyImmediate(components[i]);
            }
        }
    }

    internal void beginInVisible()
    {
        DestroyOldComponentsImmediately();
        TransformScaleZoomOut transformScaleZoomOut = base.gameObject.AddComponent<TransformScaleZoomOut>();
        // Shrinks from the current x scale.
        transformScaleZoomOut.MaximalSize = base.transform.localScale.x;
    }

    /// <summary>
    /// The style is applied before the size is computed, so the bubble fits the text in its new
    /// font and font size.
    /// </summary>
    internal void SetDirty()
    {
        UpdateProperties(sourceContent.data);
        RecomputeSize();
    }
}
