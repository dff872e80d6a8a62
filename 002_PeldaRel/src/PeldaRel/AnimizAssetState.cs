namespace PeldaRel
{
    /// <summary>
    /// Where an asset of the asset service is on this machine.
    /// </summary>
    public enum AnimizAssetState
    {
        Unknow,
        Notdownload,
        Downloading,
        Ready,
    }
}
