namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// A caption followed by one number, or by two.
    /// </summary>
    public enum TipsType
    {
        label_value,
        label_value_value
    }
}
