/*
 * List layouts; Unknow is value 0 and so the default.
 */
namespace PeldaRel.UI
{
    public enum ListViewType
    {
        Unknow,
        Vertical,
        Horizon,
        Grid
    }
}
