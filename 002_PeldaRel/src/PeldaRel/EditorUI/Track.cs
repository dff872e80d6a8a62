namespace PeldaRel.EditorUI
{
    /// <summary>
    /// The kind of track a typed timeline row is bound to.
    /// </summary>
    public abstract class Track
    {
    }
}
