using System;
using Evravel.TTS.Data.Response;
using RestSharp;

namespace Evravel.TTS.Data
{
    /// <summary>
    /// The speech service's token, voice source and voice list calls, with the clock and the JSON
    /// parser they use. Each blocks until the answer arrives. Without a user id (not signed in)
    /// no token is asked for.
    /// </summary>
    public static class EvravelUtil
    {
        /// <summary>
        /// Reads the service's answers; must be set before the first call.
        /// </summary>
        public static IJsonParse JsonProvider { get; set; }

        public static long ComputeTimeTick_ms_Unix()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The user's token for the speech service, asked for under the session id sid. An empty
        /// uid gives the "not signed in" answer, whose token is empty.
        /// </summary>
        public static ResponseToken GetToken(string uid, string sid)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return new ResponseToken { code = "401", msg = "not signed in", data = new TokenData { token = string.Empty } };
            }
            var signString = new KeyChain { { "uid", uid }, { "sid", sid ?? string.Empty } }.ToString().TrimEnd('&');
            return Post<ResponseToken>(EvravelTTSConfig.API.GET_TOKEN, null, signString,
                JsonProvider.ToJson(new { uid, sid = sid ?? string.Empty }));
        }

        /// <summary>
        /// As GetToken(uid, sid), under a new session id that onSid gets first.
        /// </summary>
        public static ResponseToken GetToken(string uid, Action<string> onSid)
        {
            var sid = Guid.NewGuid().ToString("N");
            onSid?.Invoke(sid);
            return GetToken(uid, sid);
        }

        /// <summary>
        /// The voice sources (suppliers) of the speech service.
        /// </summary>
        public static ResponseTTSServices GetTTSServices(string token)
        {
            return Post<ResponseTTSServices>(EvravelTTSConfig.API.QUERY_TTS_SOURCE, token, string.Empty, "{}");
        }

        /// <summary>
        /// The voices of one source, in groups.
        /// </summary>
        public static ResponseTTSSpeckerList GetSpeckerList(TTSService service)
        {
            var signString = "source=" + service.code;
            return Post<ResponseTTSSpeckerList>(EvravelTTSConfig.API.QUERT_TTS_ROLE, null, signString,
                JsonProvider.ToJson(new { source = service.code }));
        }

        static T Post<T>(string path, string token, string signString, string body)
        {
            var client = new RestClient(EvravelTTSConfig.API.TTS_HOST);
            var request = new RestRequest(path, Method.Post);
            EvravelTTSUtil.PrepareRequest(request, ComputeTimeTick_ms_Unix().ToString(), token, signString);
            request.AddStringBody(body, "application/json");
            var response = client.Execute(request);
            return JsonProvider.ToObject<T>(response.Content);
        }
    }
}
