/// <summary>
/// mp3 is 13 and the obsolete acc is 1, so the zero default names neither member.
/// </summary>
public enum audioType
{
    mp3 = 13,
    [System.Obsolete]
    acc = 1 
}
