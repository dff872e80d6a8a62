/*
 * Holds the state of one font download: the asset's info, the popup item it belongs to, the web
 * request fetching it and a total value, with no behaviour of its own.
 */
using Evravel.AnimizRest;
using RestSharp;
using UnityEngine;
using UnityEngine.Networking;
using Thread = System.Threading.Thread;
using ThreadPool = System.Threading.ThreadPool;
using PeldaRel.UI;
using PeldaRel.Common;

namespace PeldaRel.Module
{
    class DownloadFontTsk
    {
        public AnimizAssetInfo Data { get; set; }
        public FontSelectorPopupItem Item { get; set; }
        public UnityWebRequest Request { get; set; }
        public double total { get; set; }
    }
}
