/// <summary>
/// Holds two static character arrays: one written as a literal list, one split from a string.
/// </summary>
internal class CONST
{
    public static readonly char[] level_0 =
      {
        '的', '一', '是', '我', '了'
    };
    public static readonly char[] level_1 =
        "不人在他有这个上们来到时".ToCharArray();

}
