using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A colour swatch holding an HDR colour as a base colour and an intensity in stops. A click opens
/// the HDR picker on it; the picker writes its edits back here.
/// </summary>
public class HDRColorBlock : MonoBehaviour, IPointerClickHandler
{
    public class UnityColorEvent : UnityEvent<Color> { }

    /// <summary>
    /// Raised once per frame after HDRBase or Intensity changed, with the new HDR colour.
    /// </summary>
    public UnityColorEvent onColorChanged = new UnityColorEvent();

    [SerializeField] private Graphic display;

    private Color hdrBase = Color.white;
    private float intensity;
    private bool changed;

    public Color HDRBase
    {
        get => hdrBase;
        set
        {
            hdrBase = value;
            if (display) display.color = value;
            changed = true;
        }
    }

    public float Intensity
    {
        get => intensity;
        set
        {
            intensity = value;
            changed = true;
        }
    }

    public Color HDR => VisionHelper.HDR(hdrBase, intensity);

    public void OnPointerClick(PointerEventData eventData)
    {
        ColorPickerHDR.EnablePicker(this);
    }

    private void LateUpdate()
    {
        if (!changed) return;
        changed = false;
        onColorChanged.Invoke(HDR);
    }
}
