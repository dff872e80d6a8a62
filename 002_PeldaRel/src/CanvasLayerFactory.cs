/*
 * GetFactory ignores its hint and returns the single built-in factory created in the constructor.
 */
using UnityEngine;

public class CanvasLayerFactory
{
    private ICanvasLayerFactory fallback;

    public CanvasLayerFactory()
    {
        fallback = new CanvasLayerFactoryBuildin();
    }

    public ICanvasLayerFactory GetFactory(string hint = "")
    {
        return fallback;
    }
}
