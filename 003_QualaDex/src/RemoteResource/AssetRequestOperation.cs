using UnityEngine;
using UnityEngine.Networking;

namespace QualaDex.RemoteResource
{
    /// <summary>
    /// A request for remote content of type T: its web request, state, url, error and progress.
    /// </summary>
    public abstract class AssetRequestOperation<T>
    {
        protected UnityWebRequest request;
        protected AsyncOperation ao;

        public RequestState State { get; set; }
        public virtual string url => request?.url;
        public virtual string error => request?.error;
        public virtual float progress => ao != null ? ao.progress : 0f;

        public abstract T GetContent();
    }
}
