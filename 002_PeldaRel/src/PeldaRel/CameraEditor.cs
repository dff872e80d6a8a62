namespace PeldaRel
{
    /// <summary>
    /// Camera editing mode: no asset panel on the left, the properties panel on the right, and the
    /// timeline below, which shows only the camera row while this mode runs
    /// (TimelineSystem.ListTimelines).
    /// </summary>
    class CameraEditor : MovieDirectorEditorBase
    {
        protected override int L => 0;
        protected override int R => 300;
        protected override int B => 400;

        internal override void OnActiveEditor()
        {
            PeldaRelEditor.Editor.TimelineGUI.SetDirty();
        }

        internal override void OnDeactiveEditor()
        {
            PeldaRelEditor.Editor.TimelineGUI.SetDirty();
        }
    }
}
