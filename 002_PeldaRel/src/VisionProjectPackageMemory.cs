using System.Collections.Generic;

/// <summary>
/// A .vscene package read into memory: the entries of the outer archive (index.vproj and raw/*),
/// the index entry, the scene read from it, and the entries of the archive inside the scene.
/// </summary>
public class VisionProjectPackageMemory : IVisionProject
{
    private readonly List<SaveLoadEntry> entries = new List<SaveLoadEntry>();

    /// <summary> The index.vproj entry of the outer archive </summary>
    public SaveLoadEntry Index;

    /// <summary> The scene read from Index </summary>
    public VisionScene VScene;

    /// <summary> The entries of the archive held by VScene </summary>
    public List<SaveLoadEntry> IndexItems = new List<SaveLoadEntry>();

    public void append(SaveLoadEntry entry)
    {
        lock (entries)
        {
            entries.Add(entry);
        }
    }

    public override SaveLoadEntry[] GetEntries()
    {
        lock (entries)
        {
            return entries.ToArray();
        }
    }
}
