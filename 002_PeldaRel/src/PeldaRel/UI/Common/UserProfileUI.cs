using PeldaRel.UI.UIAlias;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// The account block of the editor's title bar; it works as the home page's block.
    /// </summary>
    public class UserProfileUI : HomeNavUserProfileBlock
    {
    }
}
