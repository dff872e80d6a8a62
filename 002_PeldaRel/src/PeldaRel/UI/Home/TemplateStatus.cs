/*
 * A template's download state; Unknown covers anything else.
 */
namespace PeldaRel.UI.Home
{
    public enum TemplateStatus
    {
        NotDownload,
        Downloading,
        Downloaded,
        Unknown
    }
}
