using System.Linq;
using System.Reflection;
using Evravel.TTS.Data.Response;
using Evravel.TTS.Data.Task;
using LitJson;
using RestSharp;

namespace Evravel.TTS.Data
{
    /// <summary>
    /// The calls of the text-to-speech task service. Each blocks until the answer arrives, so the
    /// callers run them off the main thread. A request is signed over its "key=value&..." form.
    /// </summary>
    public static partial class EvravelTTSUtil
    {
        /// <summary>
        /// Starts the synthesis of the configuration; the answer holds the task's id.
        /// </summary>
        public static ResponseTTSTaskResult CreateTTSTask(TTSTaskConfiguration config, string ts, string token)
        {
            var fields = config.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            var signString = string.Join("&", fields.Select(f => f.Name + "=" + f.GetValue(config)));
            return Post<ResponseTTSTaskResult>(EvravelTTSConfig.API.CREATE_TTS_TASK, ts, token, signString, JsonMapper.ToJson(config));
        }

        /// <summary>
        /// The state of a task; its audio url is set once the audio is ready.
        /// </summary>
        public static ResponseTTSTask QueryTaskState(string taskId, string ts, string token)
        {
            var signString = "taskId=" + taskId;
            return Post<ResponseTTSTask>(EvravelTTSConfig.API.QUERY_TTS_TASK, ts, token, signString, JsonMapper.ToJson(new { taskId }));
        }

        /// <summary>
        /// How much of the user's text-to-speech allowance is used.
        /// </summary>
        public static ResponseTTSUsage QueryTTSUage(string ts, string token)
        {
            return Post<ResponseTTSUsage>(EvravelTTSConfig.API.QUERY_TTS_USAGE, ts, token, string.Empty, "{}");
        }

        static T Post<T>(string path, string ts, string token, string signString, string body)
        {
            var client = new RestClient(EvravelTTSConfig.API.TTS_HOST);
            var request = new RestRequest(path, Method.Post);
            PrepareRequest(request, ts, token, signString);
            request.AddStringBody(body, "application/json");
            var response = client.Execute(request);
            return JsonMapper.ToObject<T>(response.Content);
        }
    }
}
