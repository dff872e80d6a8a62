/*
 * Swatch button held in a pool. Prepare shows it, Recycle hides it and SetColor tints the button's
 * image.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;

public class ColorBlockItem : MonoBehaviour, IRecyclable, IObjectPoolObject
{
    public Button btn;

    private void Start()
    {
        btn.onClick.AddListener(SetColorPickerColor);
    }

    private void SetColorPickerColor()
    {

    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void OnInstantiate() { EvravelDebug.NotImplementedException(); }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    internal void SetColor(Color color)
    {
        btn.image.color = color;
    }
}
