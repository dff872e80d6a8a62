namespace PeldaRel.Datas
{
    /// <summary>
    /// Media kind of a whiteboard stage.
    /// </summary>
    public enum BoardGraphicType
    {
        Image,
        Video,
        Unknown
    }
}
