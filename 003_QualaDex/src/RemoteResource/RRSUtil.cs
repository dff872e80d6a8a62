using System;
using Evravel.AnimizRest;
using LitJson;
using UnityEngine.Networking;

namespace QualaDex.RemoteResource
{
    /// <summary>
    /// The remote resources the program requests, each as an operation whose State the caller
    /// watches.
    /// </summary>
    public static class RRSUtil
    {
        /// <summary>
        /// The project templates shown on the home page.
        /// </summary>
        public static class HomeTemplate
        {
            public static AnimizAsset Template { get; } = new AnimizAsset("template");

            public static AssetRequestOperation<CategoryResponse> GetCategory(Action onComplete)
            {
                return new ARO_Get<CategoryResponse>(Template.GetCategoryUrl(), onComplete);
            }

            public static AssetRequestOperation<AnimizQueryResponse> QueryTemplateListResponse(QueryInfo queryInfo, Action<AnimizQueryResponse> onResponse)
            {
                ARO_QueryAsset operation = null;
                operation = new ARO_QueryAsset(Template, queryInfo, () => onResponse(operation.GetContent()));
                return operation;
            }
        }
    }

    /// <summary>
    /// One GET of a service answer. It ends Finished when the answer arrived and parsed, else
    /// Error; onComplete runs either way.
    /// </summary>
    class ARO_Get<T> : AssetRequestOperation<T> where T : AnimizResponse
    {
        T Response;

        public ARO_Get(string url, Action onComplete)
        {
            request = UnityWebRequest.Get(url);
            State = RequestState.Loading;
            ao = request.SendWebRequest();
            ao.completed += (_) =>
            {
                State = RequestState.Error;
                if (string.IsNullOrEmpty(request.error))
                {
                    try
                    {
                        Response = JsonMapper.ToObject<T>(request.downloadHandler.text);
                        State = RequestState.Finished;
                    }
                    catch (Exception)
                    {
                    }
                }
                onComplete();
            };
        }

        public override T GetContent()
        {
            return Response;
        }
    }
}
