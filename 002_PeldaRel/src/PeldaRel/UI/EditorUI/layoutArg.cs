namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// Panel sizes of the editor layout as a value, for tweening.
    /// </summary>
    public struct layoutArg
    {
        public int spacing;
        public int Left;
        public int Right;
        public int Low;
    }
}
