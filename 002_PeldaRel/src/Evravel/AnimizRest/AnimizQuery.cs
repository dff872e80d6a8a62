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
        public CategoryInfo category;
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
            add("category", info.category?.id);
            if (info.page > 0) add("page", info.page.ToString());
            if (info.pagesize > 0) add("pagesize", info.pagesize.ToString());
            return Host + "/assets/" + Uri.EscapeDataString(code) + "?" + string.Join("&", args);
        }

        /// <summary>
        /// The url of the list of categories of this kind: "{Host}/categories/{code}".
        /// </summary>
        public string GetCategoryUrl()
        {
            return Host + "/categories/" + Uri.EscapeDataString(code);
        }

        /// <summary>
        /// The category that holds every asset of this kind: it has no id, so a query on it
        /// filters on no category.
        /// </summary>
        public CategoryInfo GetRootCategory()
        {
            return new CategoryInfo { name = code };
        }
    }

    /// <summary>
    /// One asset of the catalogue.
    /// </summary>
    public class AnimizAssetInfo
    {
        public int id;
        public string name;
        public string url;
        public string thumbnail;
        public string md5;
        /// <summary> 1 for an asset of the paid plan. </summary>
        public int vip;
        /// <summary> "y" for an asset licensed for commercial use. </summary>
        public string commercial;
        public AnimizAssetProfile profile;
    }

    /// <summary>
    /// Details of an asset: the format of its file and the url of its preview video.
    /// </summary>
    public class AnimizAssetProfile
    {
        public string format;
        public string preview;
    }

    public class AnimizQueryResult
    {
        public AnimizAssetInfo[] list;
        public int total;
    }

    /// <summary>
    /// The envelope of every answer of the asset service: code is "ok" on success, msg tells why
    /// not.
    /// </summary>
    public class AnimizResponse
    {
        public string code;
        public string msg;
    }

    public class AnimizQueryResponse : AnimizResponse
    {
        public AnimizQueryResult data;
    }

    /// <summary>
    /// A category of assets; id is what a query filters on.
    /// </summary>
    public class CategoryInfo
    {
        public string id;
        public string name;
    }

    public class CategoryList
    {
        public CategoryInfo[] categories;
    }

    public class CategoryResponse : AnimizResponse
    {
        public CategoryList data;
    }

    /// <summary>
    /// The kinds of assets of the asset service.
    /// </summary>
    public enum EvravelAssetType
    {
        MAP,
        PACKAGE,
        CNPROD3D,
        SKYBOX,
        ROLE,
        EFFECT,
        AUDIO,
        Image,
        ICON,
        FONT,
    }

    public static class AnimizRequest
    {
        /// <summary>
        /// The asset kind of the type: its code is the type's name in lower case.
        /// </summary>
        public static AnimizAsset GetCode(EvravelAssetType type)
        {
            return new AnimizAsset(type.ToString().ToLowerInvariant());
        }
    }
}
