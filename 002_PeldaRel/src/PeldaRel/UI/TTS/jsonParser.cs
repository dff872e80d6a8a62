/*
 * Adapts LitJson's JsonMapper to the IJsonParse interface, passing each call straight through.
 */
using LitJson;
using Evravel.TTS.Data;

namespace PeldaRel.UI.TTS
{
    class jsonParser : IJsonParse
    {
        public string ToJson<T>(T obj)
        {
            return JsonMapper.ToJson(obj);
        }

        public T ToObject<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }

        /// <summary>
        /// The untyped parse returns LitJson's JsonData tree.
        /// </summary>
        public object ToObject(string json)
        {
            return JsonMapper.ToObject(json);
        }
    }
}
