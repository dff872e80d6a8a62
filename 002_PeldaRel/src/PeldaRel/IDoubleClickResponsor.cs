namespace PeldaRel
{
    /// <summary>
    /// A timeline element that reacts to a double click on its block.
    /// </summary>
    public interface IDoubleClickResponsor
    {
        void OnDoubleClick();
    }
}
