namespace PeldaRel.Module
{
    /// <summary>
    /// Which navigation input the speed tips describe.
    /// </summary>
    public enum InputAxisType
    {
        Setting,
        MouseWheel,
        MouseLeft,
        MouseRight
    }
}
