namespace Evravel.TTS.Data.Response
{
    /// <summary>
    /// The service's reply envelope: a status code, a message and the payload.
    /// </summary>
    public class EvravelResponse<T>
    {
        public string code;
        public string msg;
        public T data;
    }
}
