namespace PeldaRel.EditorScene
{
    /// <summary>
    /// Current operation of the drag-move editor.
    /// </summary>
    public enum DragMoveHandle
    {
        None,
        DragMove,
        Place
    }
}
