/*
 * Fetches remote data in three ways. TryGetHeader sends a blocking HttpWebRequest and keeps only
 * the response headers. LoadAssets sends a UnityWebRequest to the URL that an AnimizAsset builds
 * from a query and hands the parsed response object to a callback. DownloadString is a coroutine
 * that waits frame by frame for a RestSharp request. LoadAssets and DownloadString report their
 * failures through the callback instead of throwing. The file also holds two MonoBehaviours that
 * reapply transform state on every physics step.
 */
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityGUIFramework;
using PeldaRel.SaveAndLoad;

namespace PeldaRel.ExAssets
{
    public class EvravelNetworkUtil
    {
        #region 通过主机查询

        /// <summary>
        /// 通过网络条件查询数据
        /// </summary>
        /// <param name=""></param>
        internal EvravelNetworkTask FetchAssets(Evravel.AnimizRest.AnimizAsset asset, Evravel.AnimizRest.QueryInfo qinfo)
        {
            EvravelNetworkTask task = new EvravelNetworkTask();
            asset.GetAssetsQuery(qinfo);
            return task;
        }

        public EvravelNetworkTask CreateTask()
        {
            return null;
        }
        #endregion
        #region 通过地址查询
        /// <summary>
        /// 尝试获取并返回一个文件Headder
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool TryGetHeader(string url, out WebHeaderCollection header)
        {
            // header stays null on every path that returns false.
            header = null;
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.AllowReadStreamBuffering = false;
            // GetResponse blocks the calling thread, and both limits are 1000 ms, so an
            // unreachable host fails within about a second per phase.
            request.Timeout = 1000; //连接地址Timeout
            request.ReadWriteTimeout = 1000;//返回Timeout
            request.Headers.Add("Accept-Encoding", "gzip, deflate");
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            try
            {
                // The response is disposed at once and only its header collection is kept.
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    header = response.Headers;
                    return true;
                }
            }
            catch (WebException e)
            {
                // A protocol error, such as a 404 or 500 status, still carries a response, so its
                // headers are returned and the method reports true. Timeouts and connection
                // failures report false.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse failResponse = e.Response as HttpWebResponse;
                    if (failResponse != null)
                    {
                        header = failResponse.Headers;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Gives the same result as TryGetHeader, with null where that method returns false.
        /// </summary>
        public static WebHeaderCollection GetHeader(string url)
        {
            if (TryGetHeader(url, out var header))
            {
                return header;
            }
            return null;
        }

        internal static string LoadAssetsManual(Evravel.AnimizRest.AnimizAsset host, Evravel.AnimizRest.QueryInfo queryinf)
        {
            return host.GetAssetsQuery(queryinf);
        }

        /// <summary>
        /// 仅用于查询数据，不允许保存数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="host"></param>
        /// <param name="queryinf"></param>
        /// <param name="onResponse"></param>
        internal static void LoadAssets<T>(Evravel.AnimizRest.AnimizAsset host, Evravel.AnimizRest.QueryInfo queryinf, Action<T> onResponse) where T : Evravel.AnimizRest.AnimizResponse, new()
        {
            string url = host.GetAssetsQuery(queryinf);
            UnityWebRequest request = new UnityWebRequest(url);
            request.downloadHandler = new DownloadHandlerBuffer();
            // completed is raised on Unity's main thread once the request ends, so onResponse runs
            // there.
            request.SendWebRequest().completed += (_ao) =>
            {

                string text = "";
                T info = null;
                // Transport and HTTP errors become a new T whose msg starts with UNITY_REQ_ERR, so
                // the callback gets an object in every case and has to check msg.
                if (!string.IsNullOrEmpty(request.error))
                {
                    onResponse(new T() { msg = "UNITY_REQ_ERR " + request.error });
                    return;
                }
                try
                {
                    text = request.downloadHandler.text;
                    info = text.ToObject<T>();
                }
                catch (Exception e)
                {
                    // When parsing fails, the raw text and the target type are logged, and msg
                    // then carries the JSON_EXP prefix.
                    UnityEngine.Debug.LogError(text);
                    UnityEngine.Debug.LogError(typeof(T).FullName);
                    onResponse(new T() { msg = "JSON_EXP:" + e.Message });
                    return;
                }
                onResponse(info);
                return;
            };
        }
        /// <summary>
        /// 异步服务: 查询字符串
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        internal static IEnumerator DownloadString(string url, Action<bool, string> callback)
        {
            var c = new RestClient();
            var res = new RestRequest(url, Method.Get);
            Task<RestResponse> responseTsk = c.ExecuteAsync(res);
            // Polls once per frame until the task finishes, so a coroutine runner must drive this
            // enumerator.
            while (!responseTsk.IsCompleted)
            {
                yield return new WaitForEndOfFrame();
            }
            try
            {
                // Result throws when the task faulted or was cancelled, which sends those cases to
                // the catch with false and the exception message. A task that completed normally
                // reports true with the body text.
                var str = responseTsk.Result.Content;
                callback(!(responseTsk.IsFaulted || responseTsk.IsCanceled), str);
            }
            catch (Exception e)
            {
                callback(false,e.Message);
            }
        }
        #endregion

    }
    /// <summary>
    ///  SetAsLastSibling 级先Trnasform的支持
    /// </summary>
    public class TransformSetAsLastSibling : MonoBehaviour
    {
        /// <summary>
        /// Runs on every physics step, so the object stays the last sibling (drawn above the others
        /// in UI) even after siblings are added.
        /// </summary>
        void FixedUpdate()
        {
            transform.SetAsLastSibling();
        }
    }
    public class TransformAutoSync : RectMonoBehaviour
    {
        public RectTransform target;
        void FixedUpdate()
        {
            // Nothing is copied while target is unset or destroyed.
            if (target)
            {
                // Mirrors the target's layout and grows the size by 3 on each axis: a 100×40
                // target gives 103×43.
                Rect.sizeDelta = target.sizeDelta + Vector2.one * 3;
                Rect.localRotation = target.localRotation;
                Rect.localScale = target.localScale;
                Rect.anchoredPosition = target.anchoredPosition;
            }

        }
    }

}
