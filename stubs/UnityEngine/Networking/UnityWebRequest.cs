// Stand-in for Unity's UnityWebRequest (UnityEngine.UnityWebRequestModule and its Audio, Texture and
// AssetBundle parts): the request runs on HttpClient in the background (a file:// address or a plain
// path is read from disk; a body's progress shows as it comes), and its operation completes on the main thread at the next frame. The
// download handler then makes its content: bytes, a file, a texture, an audio clip (a WAV or MPEG body
// is decoded, other audio formats give a clip without samples) or an asset bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => System.Text.Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        /// <summary>Runs on the main thread when the body has arrived.</summary>
        internal virtual void Complete(UnityWebRequest request, byte[] body) { m_Data = body; isDone = true; }
        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where disposing a download handler
        /// frees the resources it holds.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        public DownloadHandlerFile(string path) { m_Path = path; }
        internal override void Complete(UnityWebRequest request, byte[] body)
        {
            if (request.error == null)
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(m_Path));
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(m_Path, body);
            }
            isDone = true;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        public Texture2D texture => m_Texture;
        internal override void Complete(UnityWebRequest request, byte[] body)
        {
            base.Complete(request, body);
            if (request.error != null) return;
            var tex = new Texture2D(2, 2);
            if (tex.LoadImage(body)) m_Texture = tex;
        }
        /// <summary>
        /// A request whose handler is missing or of another type gives null here, unlike Unity,
        /// which throws instead of returning.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType m_Type;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Type = audioType; }
        public AudioClip audioClip { get; private set; }
        internal override void Complete(UnityWebRequest request, byte[] body)
        {
            base.Complete(request, body);
            if (request.error != null) return;
            var name = Path.GetFileNameWithoutExtension(request.url ?? "");
            var decodable = m_Type == AudioType.WAV || m_Type == AudioType.MPEG || m_Type == AudioType.UNKNOWN;
            audioClip = decodable ? AudioClipDecoding.Decode(body, name) : AudioClip.Create(name, 0, 1, 44100, false);
            if (audioClip == null) throw new InvalidDataException("Cannot create FMOD::Sound instance for clip \"" + name + "\" (FMOD error: Unsupported file or audio format.)");
        }
        /// <summary>
        /// As with the texture handler, a missing or other handler gives null here, where Unity
        /// throws.
        /// </summary>
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; private set; }
        internal override void Complete(UnityWebRequest request, byte[] body)
        {
            base.Complete(request, body);
            if (request.error == null) assetBundle = AssetBundle.FromBytes(Path.GetFileNameWithoutExtension(request.url ?? ""), body);
        }
        /// <summary>
        /// As with the other handlers, a missing or other handler gives null here, where Unity
        /// throws.
        /// </summary>
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        public const string kHttpVerbHEAD = "HEAD";

        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        System.Threading.CancellationTokenSource m_Cancel;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public float downloadProgress { get; private set; } = -1f;
        public ulong downloadedBytes { get; private set; }
        public int timeout { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Head(string uri) => new UnityWebRequest { url = uri, method = kHttpVerbHEAD };

        public string GetResponseHeader(string name) => m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => new Dictionary<string, string>(m_ResponseHeaders);

        static string LocalPath(string url)
        {
            if (url == null) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            return Uri.TryCreate(url, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") ? null : url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Cancel = new System.Threading.CancellationTokenSource();
            var token = m_Cancel.Token;
            downloadProgress = 0f;
            Task.Run(async () =>
            {
                var body = new byte[0];
                try
                {
                    var local = LocalPath(url);
                    if (local != null)
                    {
                        if (!File.Exists(local)) { error = "Cannot connect to destination host"; isNetworkError = true; }
                        else { body = method == kHttpVerbHEAD ? new byte[0] : File.ReadAllBytes(local); responseCode = 200; m_ResponseHeaders["Content-Length"] = new FileInfo(local).Length.ToString(); }
                    }
                    else
                    {
                        if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                        using (var response = await s_Client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url), HttpCompletionOption.ResponseHeadersRead, token))
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        using (var memory = new MemoryStream())
                        {
                            responseCode = (long)response.StatusCode;
                            foreach (var h in response.Headers) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                            foreach (var h in response.Content.Headers) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                            // the body in chunks, its progress shown as it comes
                            var buffer = new byte[81920];
                            for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0;)
                            {
                                memory.Write(buffer, 0, n);
                                downloadedBytes = (ulong)memory.Length;
                                if (response.Content.Headers.ContentLength > 0) op.progress = downloadProgress = (float)memory.Length / response.Content.Headers.ContentLength.Value;
                            }
                            body = memory.ToArray();
                            if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException) { error = "Request aborted"; isNetworkError = true; }
                catch (Exception ex) { error = ex.GetBaseException().Message; isNetworkError = true; }
                PlayerLoop.Post(() =>
                {
                    downloadedBytes = (ulong)body.Length;
                    downloadProgress = 1f;
                    try { downloadHandler?.Complete(this, body); }
                    catch (Exception ex) { error = ex.Message; }
                    isDone = true; op.Complete();
                });
            });
            return op;
        }

        public void Abort() => m_Cancel?.Cancel();
        /// <summary>
        /// Dispose does nothing in this stub, so a request still in flight keeps running and its
        /// handler still completes; Unity aborts an unfinished transfer and frees its resources on
        /// Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerAssetBundle() };
    }
}
