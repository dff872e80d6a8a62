using System;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace Evravel.TTS.Data
{
    public static partial class EvravelTTSUtil
    {
        /// <summary>
        /// Signs a request for the task service: the client id, time stamp and user token go in
        /// headers, with the lower-case MD5 of the signing string, the time stamp, the token and the
        /// client secret.
        /// </summary>
        public static void PrepareRequest(RestRequest request, string ts, string token, string signString)
        {
            var client = EvravelTTSConfig.GetClient();
            request.AddHeader("client-id", client.clientID);
            request.AddHeader("ts", ts ?? string.Empty);
            request.AddHeader("token", token ?? string.Empty);
            using (var md5 = MD5.Create())
            {
                var input = Encoding.UTF8.GetBytes(signString + "&ts=" + ts + "&token=" + token + "&secret=" + client.clientSecret);
                request.AddHeader("sign", BitConverter.ToString(md5.ComputeHash(input)).Replace("-", "").ToLowerInvariant());
            }
        }
    }
}
