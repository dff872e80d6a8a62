using System;
using LitJson;
using UnityEngine.Networking;

namespace Evravel.AnimizRest
{
    public static class AnimizHelper
    {
        /// <summary>
        /// Downloads the categories of the asset kind and calls onDone once, on the main thread:
        /// with the response and a null error, or with a null response and the error after the
        /// first try and retry more tries have failed.
        /// </summary>
        public static void DownloadCategory(AnimizAsset asset, Action<CategoryResponse, string> onDone, int retry = 0)
        {
            var request = UnityWebRequest.Get(asset.GetCategoryUrl());
            request.SendWebRequest().completed += _ =>
            {
                if (!string.IsNullOrEmpty(request.error))
                {
                    if (retry > 0) DownloadCategory(asset, onDone, retry - 1);
                    else onDone(null, request.error);
                    return;
                }
                CategoryResponse response;
                try
                {
                    response = JsonMapper.ToObject<CategoryResponse>(request.downloadHandler.text);
                }
                catch (Exception e)
                {
                    onDone(null, e.Message);
                    return;
                }
                onDone(response, null);
            };
        }
    }
}
