using System;
using System.Collections.Generic;

namespace Evravel.AnimizRest
{
    /// <summary>
    /// A query on the asset catalogue: a keyword (exact) or contain (part of the name), a category
    /// and a page.
    /// </summary>
    public class QueryInfo
    {
        public string keyword;
        public string contain;
        public string category;
        public int page;
        public int pagesize;
    }

    /// <summary>
    /// One kind of asset in the online catalogue, named by its code on the asset service.
    /// </summary>
    public class AnimizAsset
    {
        /// <summary>
        /// The asset service's address; the program's settings point it at the server.
        /// </summary>
        public static string Host = "http://localhost:8780";

        public string code;

        public AnimizAsset(string code)
        {
            this.code = code;
        }

        /// <summary>
        /// The catalogue url for the query: "{Host}/assets/{code}?" with the query's fields that
        /// are set, escaped.
        /// </summary>
        public string GetAssetsQuery(QueryInfo info)
        {
            var args = new List<string>();
            void add(string key, string value)
            {
                if (!string.IsNullOrEmpty(value)) args.Add(key + "=" + Uri.EscapeDataString(value));
            }
            add("keyword", info.keyword);
            add("contain", info.contain);
            add("category", info.category);
            if (info.page > 0) add("page", info.page.ToString());
            if (info.pagesize > 0) add("pagesize", info.pagesize.ToString());
            return Host + "/assets/" + Uri.EscapeDataString(code) + "?" + string.Join("&", args);
        }
    }

    /// <summary>
    /// One asset of the catalogue.
    /// </summary>
    public class AnimizAssetInfo
    {
        public string id;
        public string name;
        public string url;
        public string thumbnail;
        public string md5;
    }

    public class AnimizQueryResult
    {
        public AnimizAssetInfo[] list;
        public int total;
    }

    public class AnimizQueryResponse
    {
        public string code;
        public string msg;
        public AnimizQueryResult data;
    }
}
