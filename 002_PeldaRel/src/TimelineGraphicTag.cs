/// <summary>
/// Names each editor handle; WaitUpdate follows HideAllGraphics, None means no handle.
/// </summary>
public enum TimelineGraphicTag
{
    WaitUpdate,
    None,
    AAA, BBB, CCC, DDD, aaa, bbb, Body
}
