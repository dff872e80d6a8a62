// Stand-in for TriLib 2's model loader (TriLibCore: AssetLoader, AssetLoaderZip,
// AssetLoaderOptions, AssetLoaderContext, IContextualizedError, AssetUnloader). This build has no
// model importer: a load reports an error through the onError callback, with nothing loaded.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TriLibCore
{
    public interface IContextualizedError
    {
        Exception GetInnerException();
    }

    public class ContextualizedError : Exception, IContextualizedError
    {
        public ContextualizedError(Exception innerException) : base(innerException.Message, innerException) { }

        public Exception GetInnerException() => InnerException;
    }

    public class AssetLoaderOptions : ScriptableObject
    {
    }

    public class AssetLoaderContext
    {
        public string Filename;
        public string FileExtension;
        public GameObject RootGameObject;

        /// <summary>True once the load has ended, whether it succeeded or failed.</summary>
        public bool Completed;
    }

    /// <summary>Kept on a loaded model's root; lists the assets (meshes, materials, textures, clips) made for it.</summary>
    public class AssetUnloader : MonoBehaviour
    {
        public List<UnityEngine.Object> Allocations = new List<UnityEngine.Object>();
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssets = false) =>
            ScriptableObject.CreateInstance<AssetLoaderOptions>();

        internal static AssetLoaderContext Fail(AssetLoaderContext context, Action<IContextualizedError> onError)
        {
            context.Completed = true;
            var error = new ContextualizedError(
                new NotSupportedException("No model importer in this build: " + (context.Filename ?? context.FileExtension)));
            if (onError == null) throw error;
            onError(error);
            return context;
        }

        public static AssetLoaderContext LoadModelFromStream(Stream stream, string filename = null, string fileExtension = null,
            Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null,
            GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null,
            bool haltTask = false, Action<AssetLoaderContext> onPreLoad = null, bool isZipFile = false, string modelBasePath = null)
        {
            var context = new AssetLoaderContext { Filename = filename, FileExtension = fileExtension };
            return Fail(context, onError);
        }
    }

    public static class AssetLoaderZip
    {
        public static AssetLoaderContext LoadModelFromZipStream(Stream stream, Action<AssetLoaderContext> onLoad = null,
            Action<AssetLoaderContext> onMaterialsLoad = null, Action<AssetLoaderContext, float> onProgress = null,
            Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions assetLoaderOptions = null, object customContextData = null, string fileExtension = null,
            bool haltTask = false, string modelFilename = null, Action<AssetLoaderContext> onPreLoad = null)
        {
            var context = new AssetLoaderContext { Filename = modelFilename, FileExtension = fileExtension };
            return AssetLoader.Fail(context, onError);
        }
    }
}
