namespace PeldaRel.BuildBoard
{
    /// <summary>
    /// Whiteboard data that brings itself up to date after the user edited it on the timeline.
    /// </summary>
    public interface IBoardAfterEdit
    {
        void AfterEdit();
    }
}
