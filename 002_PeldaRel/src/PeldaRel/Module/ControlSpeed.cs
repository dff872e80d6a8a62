namespace PeldaRel.Module
{
    /// <summary>
    /// Scene navigation speed levels, slowest to fastest after Auto and Fixed.
    /// </summary>
    public enum ControlSpeed
    {
        Auto,
        Fixed,
        VerySlow,
        MiddleSlow,
        Slow,
        CloseToNormal,
        Normal,
        AboveNormal,
        MiddleFast,
        Fast,
        VeryFast,
        ExtremelyFast
    }
}
