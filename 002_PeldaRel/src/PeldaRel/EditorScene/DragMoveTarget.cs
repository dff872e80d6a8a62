/*
 * Plain drag-move operation; it keeps the base commit and ignores right clicks.
 */
namespace PeldaRel.EditorScene
{
    public class DragMoveTarget : DragMoveEditorOperate
    {
        public DragMoveTarget(DragMoveEditor editor) : base(editor)
        {
        }

        public override void OnRightClick()
        {
            
        }
    }
}
