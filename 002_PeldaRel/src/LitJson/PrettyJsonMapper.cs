namespace LitJson
{
    /// <summary>
    /// JsonMapper.ToJson with line breaks and indentation, for the files people may read.
    /// </summary>
    public static class PrettyJsonMapper
    {
        public static string ToPrettyJson(object obj)
        {
            var writer = new JsonWriter { PrettyPrint = true };
            JsonMapper.ToJson(obj, writer);
            return writer.ToString();
        }
    }
}
