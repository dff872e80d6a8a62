namespace PeldaRel.UI
{
    /// <summary>
    /// Kind of a message shown in the editor's message box and log.
    /// </summary>
    public enum MessageType
    {
        Log,
        Warning,
        Error,
        Exception,
        Message
    }
}
