namespace Evravel.TTS.Data
{
    /// <summary>
    /// The JSON serializer the speech service client reads and writes its messages with.
    /// </summary>
    public interface IJsonParse
    {
        string ToJson<T>(T obj);
        T ToObject<T>(string json);
        object ToObject(string json);
    }
}
