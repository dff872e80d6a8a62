namespace CalraRio.FIO
{
    /// <summary>
    /// A manager of T with both the synchronous and the asynchronous members.
    /// </summary>
    public interface FIOM_Content<T> : fioManager<T>, fioManagerAsync<T> where T : fioContent
    {
    }
}
