/*
 * Keeps the last 20 colors of the picker on this object, adding its current color whenever the
 * object is disabled and redrawing pooled swatches newest first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Color picker上的颜色历史
/// 历史颜色显示在下面
/// 
/// </summary>
public class ColorPickerHistory : MonoBehaviour
{
    [SerializeField] ColorBlockItem prefab;

    Evravel.ColorPicker picker;

    DataStruct ds = new DataStruct();

    class DataStruct : UIPanelDataStruct<ColorBlockItem>
    {
    }

    List<Color> colors = new List<Color>();

    void Start()
    {
        picker = GetComponent<Evravel.ColorPicker>();
        ds.prefab = prefab;
        prefab.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        var lastColor = picker.GetColor(false);
        AddColor(lastColor);
    }

    Color lastAdd;

    private void AddColor(Color lastColor)
    {
        // Only a repeat of the color added just before is skipped; earlier duplicates are kept.
        if (lastAdd == lastColor) return;
        lastAdd = lastColor;

        colors.Add(lastColor);
        if (colors.Count > 20)
        {
            // A 21st color drops the oldest, at index 0.
            colors.RemoveRange(0, colors.Count - 20);
        }

        redraw();
    }

    void redraw()
    {
        ds.ClearAlreadyDisplay();
        int n = colors.Count;
        if (n > 20) n = 20;

        // Walks backwards so the newest color is drawn first.
        for (int i = n - 1; i >= 0; i--)
        {
            var b = ds.GetT();
            ds.alreadyDisplay.Add(b);
            b.Prepare();
            b.SetColor(colors[i]);
        }
    }
}
