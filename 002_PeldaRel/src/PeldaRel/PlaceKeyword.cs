namespace PeldaRel
{
    /// <summary>
    /// How a canvas is placed on the hit surface: lying on it or standing up.
    /// </summary>
    public enum PlaceKeyword
    {
        Normal,
        Stand,
        Unknow
    }
}
