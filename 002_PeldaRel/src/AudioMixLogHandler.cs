/// <summary>
/// Delegate for a callback that receives one string value and returns nothing.
/// </summary>
public delegate void AudioMixLogHandler(string value);
