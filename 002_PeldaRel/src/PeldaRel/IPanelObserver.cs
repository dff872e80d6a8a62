namespace PeldaRel
{
    /// <summary>
    /// A view that redraws itself when the data of its panel changes.
    /// </summary>
    public interface IPanelObserver
    {
        void RefreshPanel();
    }
}
