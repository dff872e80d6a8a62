/*
 * Downloads the server's font catalogue, saves it as two local JSON lists, and defines a
 * fixed-size font selector panel. ReloadGlobalFontList starts loadFontListFromServer as a
 * coroutine. That routine first requests the category list and then queries each category in turn,
 * all through request, which retries failed downloads and reports through a callback. The results
 * come back through captured locals, so each check runs after its request has finished. The
 * entries are split into Chinese and English lists and written under Storage.DocumentRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{
    class VisionFontSelector : GenericPanel
    {

        public static void ReloadGlobalFontList()
        {
            CoroutineProcessor.Begin(loadFontListFromServer(), true, "尝试加载服务器字体列表-全部");
        }
        private static IEnumerator loadFontListFromServer()
        {
            AnimizAsset asset = AnimizRequest.GetCode(EvravelAssetType.FONT);
            string categoryListUrl = asset.GetCategoryUrl();
            // This stays false unless the category JSON was parsed. A failed request and a parse
            // error both lead to the abort below.
            bool is_Continue = false;
            CategoryInfo[] categories = null;

            yield return request(categoryListUrl, (req, r, s) =>
            {
                if (r == RequestResult.SU)
                {
                    CategoryResponse response = null;
                    try
                    {
                        response = LitJson.JsonMapper.ToObject<CategoryResponse>(s);
                        categories = response.data.categories;
                        is_Continue = true;

                    }
                    catch
                    {
                        is_Continue = false;
                    }

                }
            });
            if (!is_Continue)
            {
                string message = "取消加载字体, 没有可用的字体目录被加载, 请检查网络是否正常工作";
                EvravelDebug.LogError(message);
                GlobalCanvas.MessageBox(message);
                yield break;
            }
            if (categories == null || categories.Length == 0)
            {
                string message = "取消加载字体, 未能从服务器获取到字体分类 , 请检查网络是否正常工作";
                EvravelDebug.LogError(message);
                GlobalCanvas.MessageBox(message);
                yield break;
            }

            List<AnimizAssetInfo> cns = new List<AnimizAssetInfo>();
            List<AnimizAssetInfo> ens = new List<AnimizAssetInfo>();

            foreach (CategoryInfo cat in categories)
            {

                // Only page 1 with a page size of 999 is requested, so each category gives at most
                // one page of entries.
                yield return request(asset.GetAssetsQuery(new QueryInfo
                {
                    category = cat,
                    page = 1,
                    pagesize = 999
                }), (req, r, s) =>
                {
                    if (r == RequestResult.SU)
                    {
                        try
                        {
                            AnimizQueryResponse response = VisionHelper.ToObject<AnimizQueryResponse>(s);
                            // Categories that match either name test go to ens, which is written
                            // to the _En file, and all other categories go to cns. A category that
                            // fails or cannot be parsed adds nothing and raises no error.
                            if (cat.name == "英文" || cat.name.Contains("英"))
                            {
                                ens.AddRange(response.data.list);
                            }
                            else
                            {
                                cns.AddRange(response.data.list);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                });
            }
            categories = null;
            string fname_cn = GetFontTemplistLocation_Cn();
            string fname_en = GetFontTemplistLocation_En();
            // Both paths are in the same Fonts folder, so creating the Chinese file's directory
            // covers the English file too. The files are written even when a list is empty.
            Storage.EnsureFolder(Path.GetDirectoryName(fname_cn));
            File.WriteAllText(fname_cn, VisionHelper.ToJson(cns, false));
            File.WriteAllText(fname_en, VisionHelper.ToJson(ens, false));
        }
        /// <summary>
        /// Makes up to retry + 1 attempts, waits one second after each failure, and calls callback
        /// once. With the default of 100, a failure on attempt k leaves retry at 100 - k, so the
        /// 101st failure brings it to -1 and returns ERR. A success breaks out before the
        /// decrement, so the state is SU.
        /// </summary>
        private static IEnumerator request(string url, Action<UnityWebRequest, RequestResult, string> callback, int retry = 100)
        {
            bool isDone = false;
            string response = null;
            RequestResult state = RequestResult.Unknow;

            UnityWebRequest request;
            do
            {
                request = new UnityWebRequest(url);
                request.downloadHandler = new DownloadHandlerBuffer();
                yield return request.SendWebRequest();
                string text = request.downloadHandler.text;
                if (request.error == null)
                {
                    isDone = true;
                    response = text;
                    state = RequestResult.SU;
                    break;
                }
                yield return new WaitForSeconds(1);
            } while (--retry >= 0 && (!isDone));

            if (retry < 0)
            {
                state = RequestResult.ERR;
                response = "超出尝试限制次数, 请求失败";
            }
            callback(request, state, response);
        }
        public static string GetFontTemplistLocation()
        {
            return Storage.DocumentRoot + "/Fonts/fontlist.json";
        }
        public static string GetFontTemplistLocation_Cn()
        {
            return Storage.DocumentRoot + "/Fonts/font_cn.json";
        }
        public static string GetFontTemplistLocation_En()
        {
            return Storage.DocumentRoot + "/Fonts/font_en.json";
        }
        /// <summary>
        /// request only reports SU or ERR, and Unknow is its starting value.
        /// </summary>
        public enum RequestResult
        {
            Unknow = 0,
            SU = 1,
            ERR = 2,
            TIMEOUT = 3
        }

        /// <summary>
        /// Gives the panel a fixed left-aligned size of 248 by 380, then adds an empty
        /// SelectionField and an empty layout.
        /// </summary>
        public VisionFontSelector() : base()
        {
            name = "字体选择器";
            AddCustomOptions(UGUILayoutOptions.Size(248, 380, UGUILayoutOption.Align.Left));
            UGUILayout layout = new UGUILayout();
            AddElements(
                new SelectionField(),
                layout
                ); ;
        }
    }


}
