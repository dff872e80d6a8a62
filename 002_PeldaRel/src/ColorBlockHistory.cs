/*
 * Shows the most recently used colors as a strip of pooled swatch items. Start creates a
 * ColorCollection, which loads the saved colors, hides the template prefab and draws the strip.
 * Each UseColor call records the color and rebuilds the whole strip. OnDestroy disposes the
 * collection so the history is written back to disk.
 */
using System;
using UnityEngine;

#nullable enable
public class ColorBlockHistory : MonoBehaviour
{
    /// <summary>
    /// Also the number of records ColorCollection.Dispose keeps on disk.
    /// </summary>
    private const int SHOW_COUNT = 26;

    public IColorCollection ColorCollection;

    [SerializeField]
    private DS ds;

    [Serializable]
    private class DS : UIPanelDataStruct<ColorBlockItem>
    {
        protected override Func<ColorBlockItem, bool> checkInVisibleMethod => EchoCheckMethod;

        private bool EchoCheckMethod(ColorBlockItem arg)
        {
            // Only the first 26 siblings count as visible, matching the number Redisplay shows.
            var r = arg.transform.GetSiblingIndex() < SHOW_COUNT;
            return r;
        }

        protected override ColorBlockItem instantiate()
        {
            // Clones go under the prefab's own parent, so they join the same layout.
            return Instantiate(prefab, prefab.transform.parent);
        }
    }

    private void Start()
    {
        ColorCollection = new ColorCollection();

        // The prefab is only a template for cloning, so it is hidden and never shown as a swatch.
        ds.prefab.gameObject.SetActive(false);

        ds.freeToUse = new();
        Redisplay();

    }

    private void Redisplay()
    {
        ds.ClearAlreadyDisplay();
        for (int i = 0; i < SHOW_COUNT; i++)
        {
            // The loop runs newest first: with 3 colors, i = 0..2 reads indexes 2, 1 and 0, and i
            // ≥ 3 is skipped.
            var colorIndex = ColorCollection.Count - 1 - i;
            if (colorIndex >= 0)
            {
                var color = ColorCollection.GetColor(colorIndex);
                var item = ds.GetT();
                item.Prepare();
                item.SetColor(color);
                // Moving each item to the end keeps sibling order newest-first, which the
                // visibility check depends on.
                item.transform.SetAsLastSibling();
                ds.alreadyDisplay.Add(item);
            }

        }
    }

    public void UseColor(Color color)
    {
        ColorCollection.AddColor(color);
        Redisplay();
    }

    private void OnDestroy()
    {
        ColorCollection.Dispose();
    }
}
