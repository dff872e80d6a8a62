using System;
using Evravel.TTS.Data;
using Evravel.TTS.Data.Response;
using Evravel.UpLoad;
using RestSharp;

namespace Evravel.Plugins.PPT
{
    /// <summary>
    /// The PowerPoint conversion service: a session for the user, the upload policy of a file,
    /// then the upload of the file to the storage the policy names.
    /// </summary>
    public static class PPT2IMG
    {
        public const string INIT_API = "/api/upload/init";

        public class InitData
        {
            public string token;
            public string sid;
        }

        public class InitResponse : EvravelResponse<InitData>
        {
        }

        /// <summary>
        /// Opens a session for the user: ts is the request's time stamp, token and sid come from
        /// the service. Throws when the service refuses.
        /// </summary>
        public static void GET_INIT(string uid, out string ts, out string token, out string sid)
        {
            ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            var client = new RestClient(EvravelTTSConfig.API.TTS_HOST + INIT_API);
            var request = new RestRequest();
            string requestBody = new KeyChain
            {
                {"uid", uid},
            }.ToString();
            requestBody = requestBody.Substring(0, requestBody.Length - 1);
            EvravelTTSUtil.PrepareRequest(request, ts, null, requestBody);
            request.AddBody(new { uid }.ToJson(), "application/json");
            request.Method = Method.Post;
            var content = client.Post(request).Content;
            var response = content.ToObject<InitResponse>();
            if (response == null || response.data == null || !string.Equals(response.code?.ToLower(), "ok"))
            {
                throw new Exception("GET_INIT: " + (response?.msg ?? content));
            }
            token = response.data.token;
            sid = response.data.sid;
        }

        public static GetPolicyResponse GET_POLICY_RESPONSE(string file, string ts, string token)
        {
            return GetPolicy.GET_POLICY_RESPONSE(new GetPolicy.ReuqestConfig(file), ts, token);
        }

        /// <summary>
        /// Uploads the file with the policy; the reply body, or an error text.
        /// </summary>
        public static string POST_FILE(string file, GetPolicyResponse policy)
        {
            return AliPostSharp.POST(file, policy?.data);
        }
    }
}
