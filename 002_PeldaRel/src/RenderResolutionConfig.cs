/// <summary>
/// Render resolution choices, from Auto through fixed presets up to P4K.
/// </summary>
public enum RenderResolutionConfig
{
      Auto,
      P450,
      P720,
      P1080,
      P2_5K,
      P4K
}
