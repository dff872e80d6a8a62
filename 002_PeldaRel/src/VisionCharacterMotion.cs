/// <summary>
/// Holds a trigger name, a float duration and a keyword array.
/// </summary>
public class VisionCharacterMotion
{
    public string triggerName;
    public float duration;
    public string[] keywords;
}
