namespace PeldaRel.UI.Common
{
    /// <summary>
    /// The drop-down under the resolution button of the title bar; its entries come with its
    /// view.
    /// </summary>
    class ResolutionDropdownUI : PopupBlockUI
    {
    }
}
