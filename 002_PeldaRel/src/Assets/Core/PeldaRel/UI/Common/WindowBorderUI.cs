/*
 * Declares an empty class with no fields, methods or base type beyond object.
 */
namespace Assets.Core.PeldaRel.UI.Common
{
    public class WindowBorderUI
    {
    }
}
