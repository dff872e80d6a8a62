namespace PeldaRel.Timelines
{
    /// <summary>
    /// A clip whose state code changes whenever its content is edited, so views can tell when to
    /// redraw it.
    /// </summary>
    public interface StateCodeObject
    {
        int GetStateCode();
    }
}
