using System.Collections.Generic;

namespace PeldaRel.UI
{
    /// <summary>
    /// An object that gives the entries of its right-click popup menu.
    /// </summary>
    public interface IMenuDataProvider
    {
        IEnumerable<popupmenudata> GetMenu();
    }
}
