using UnityEngine;

/// <summary>
/// One tab of the resource panel: its name and icon, the id the editors know it by, and how its
/// items are shown.
/// </summary>
public class mResources
{
    /// <summary>
    /// Size of an item tile when the tab gives none.
    /// </summary>
    public static Vector2 defaultSize = new Vector2(102, 102);

    public string Name;
    public string Icon;
    public string AssetID;
    public bool AllowImport = true;
    /// <summary>
    /// Thumbnails are scaled to fit the tile.
    /// </summary>
    public bool BestFitScale;
    /// <summary>
    /// Name of the item prefab (the pool) the tab's items are drawn with.
    /// </summary>
    public string prefabName = "Generic";
    public Vector2 prefabSize = defaultSize;
}
