/*
 * Placement operation: it keeps the drag-move commit but hides its own cursor tip, and a right
 * click can cancel the deployment.
 */
namespace PeldaRel.EditorScene
{
    public class DragMoveDeploy : DragMoveEditorOperate
    {
        /// <summary>
        /// Null when the operation's target does not implement IDeployTarget.
        /// </summary>
        protected IDeployTarget deployTarget { get { return this.target as IDeployTarget; } }
        protected override string cursorGraphicTips { get; } = "placetip";
        public bool rightClickDestroy = true;

        public DragMoveDeploy(DragMoveEditor editor) : base(editor)
        {
       
        }

        public override void OnRightClick()
        {
            if (rightClickDestroy)
            {
                deployTarget.Cancel();
            }
            Editor.Disable("placetipsave");
        }
    }
}
