namespace PeldaRel
{
    /// <summary>
    /// How a new selection combines with the current one.
    /// </summary>
    public enum SelectionMode
    {
        Replace
    }
}
