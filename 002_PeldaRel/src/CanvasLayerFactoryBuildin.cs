/*
 * Loads the "canvaslayerprefabs" table through ResMgr once per factory. GetCanvasLayer returns the
 * prefab whose name equals the hint. With an empty or unknown hint, GetPrefab returns null and the
 * table's fallback is used.
 */
using PeldaRel;

public class CanvasLayerFactoryBuildin : ICanvasLayerFactory
{
    private CanvasLayerBuiltInMap table;

    public CanvasLayerFactoryBuildin()
    {
        table = ResMgr.Data.Load<CanvasLayerBuiltInMap>("canvaslayerprefabs");
    }

    public ICanvasLayer GetCanvasLayer(string hint = "")
    {
        var com = table.GetPrefab(hint);
        if (com) return com;
        else
            return table.fallback;
    }
}
