
/*
 * Holds the client credentials and the endpoint paths of the TTS service. GetClient picks which
 * credential pair is used. The API paths are relative and start with '/', while TTS_HOST carries
 * the scheme and host.
 */
namespace Evravel.TTS.Data
{
    class EvravelTTSConfig
    {
        internal class Client
        {
            public string clientID { get; set; }
            public string clientSecret { get; set; }
        }

        

        /// <summary>
        /// Both clients are created once, when the class is first used, and every caller shares
        /// them. Their properties have public setters, so a change made through one caller is seen
        /// by all the others.
        /// </summary>
        internal static readonly Client VisionMovieDirector = new Client
        {
            clientID = "<VMD_CLIENT_ID>",
            clientSecret = "<VMD_CLIENT_SECRET>"
        };

        internal static readonly Client fs_client = new Client
        {
            clientID = "<FS_CLIENT_ID>",
            clientSecret = "<FS_CLIENT_SECRET>"
        };

        /// <summary>
        /// Always returns fs_client; the VisionMovieDirector client is never chosen here.
        /// </summary>
        public static Client GetClient()
        {
            return fs_client;
        }


        internal class API
        {
            public const string CREATE_TTS_TASK = "/api/tts/async";
            public const string QUERY_TTS_TASK = "/api/tts/status";
            public const string QUERY_TTS_USAGE = "/api/tts/uses";
            public const string CANCEL_TTS_TASK = "/api/tts/cancel";
            /// <summary>
            /// Unlike the other paths, this one has no "/api" prefix.
            /// </summary>
            public const string QUERY_TTS_SOURCE = "/tts-source";
            public const string QUERT_TTS_ROLE = "/api/tts/role";
            public const string GET_TOKEN = "/api/tts/token";
            
            public const string TTS_HOST = "https://task.animation-service.example";
        }
    }
}
