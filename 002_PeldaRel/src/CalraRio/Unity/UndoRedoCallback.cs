/// <summary>
/// This is a global copy; inside CalraRio.Unity the namespaced delegate below wins name lookup.
/// </summary>
public delegate bool UndoRedoCallback(CalraRio.Unity.Record record);

namespace CalraRio.Unity
{
    public delegate bool UndoRedoCallback(Record record);
}
