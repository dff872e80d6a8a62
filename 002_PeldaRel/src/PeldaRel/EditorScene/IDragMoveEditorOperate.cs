namespace PeldaRel.EditorScene
{
    /// <summary>
    /// One way the drag-move editor handles the pointer: each frame, a left click and a right
    /// click.
    /// </summary>
    public interface IDragMoveEditorOperate
    {
        void Update();

        void OnClick();

        void OnRightClick();
    }
}
