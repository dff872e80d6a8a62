/// <summary>
/// Explicitly numbered tags from 0 to 8, with None as the zero default.
/// </summary>
public enum TimelineGraphicTag
{
    None = 0,
    AAA = 1,
    BBB = 2,
    CCC = 3,
    DDD = 4,
    aaa = 5,
    bbb = 6,
    Body = 7,
    WaitUpdate = 8,
}
