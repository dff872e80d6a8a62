// Stand-in for Unity's UnityWebRequest (UnityEngine.UnityWebRequestModule): the request runs on
// HttpClient in the background, and its operation completes on the main thread at the next frame.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => System.Text.Encoding.UTF8.GetString(m_Data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await s_Client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url)))
                    {
                        responseCode = (long)response.StatusCode;
                        var body = await response.Content.ReadAsByteArrayAsync();
                        if (downloadHandler != null) downloadHandler.m_Data = body;
                        if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception ex)
                {
                    error = ex.GetBaseException().Message;
                }
                PlayerLoop.Post(() => { isDone = true; op.Complete(); });
            });
            return op;
        }

        public void Dispose() { }
    }
}
