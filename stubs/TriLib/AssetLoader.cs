// Stand-in for TriLib 2's model loader (TriLibCore: AssetLoader, AssetLoaderZip,
// AssetLoaderOptions, AssetLoaderContext, IContextualizedError, AssetUnloader). The model is read by
// the Open Asset Import Library (Debian's libassimp5, see AssimpNative.cs), which picks the reader
// from the file's content (else from the extension given), and built as GameObjects: the node
// hierarchy with its transforms, meshes (vertices, normals, UVs, triangles) on MeshFilter and
// MeshRenderer, materials with their names, diffuse colours and texture file names. The callbacks
// run before the call returns: onLoad, onMaterialsLoad, then onProgress up to 1; or onError.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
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

        /// <summary>Imports the model named modelName among the files, builds it and reports through the callbacks.</summary>
        internal static AssetLoaderContext Load(AssetLoaderContext context, IList<string> modelNames, ModelFiles files,
            GameObject wrapperGameObject, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onProgress, Action<IContextualizedError> onError)
        {
            try
            {
                Exception first = null;
                foreach (var modelName in modelNames)
                {
                    try
                    {
                        var scene = AssimpNative.Import(modelName, files);
                        try { context.RootGameObject = ModelBuilder.Build(scene, files, wrapperGameObject); }
                        finally { AssimpNative.aiReleaseImport(scene); }
                        break;
                    }
                    catch (IOException e) { first = first ?? e; }
                }
                if (context.RootGameObject == null) throw first;
                context.RootGameObject.name = Path.GetFileNameWithoutExtension(context.Filename ?? modelNames[0]);
            }
            catch (Exception e)
            {
                context.Completed = true;
                var error = new ContextualizedError(e);
                if (onError == null) throw error;
                onError(error);
                return context;
            }
            onProgress?.Invoke(context, 0.5f);
            onLoad?.Invoke(context);
            onMaterialsLoad?.Invoke(context);
            context.Completed = true;
            onProgress?.Invoke(context, 1f);
            return context;
        }

        internal static byte[] ReadAll(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>The model's files: the stream, named by the file name, and the files beside it in modelBasePath.</summary>
        public static AssetLoaderContext LoadModelFromStream(Stream stream, string filename = null, string fileExtension = null,
            Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null,
            GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null,
            bool haltTask = false, Action<AssetLoaderContext> onPreLoad = null, bool isZipFile = false, string modelBasePath = null)
        {
            var context = new AssetLoaderContext { Filename = filename, FileExtension = fileExtension };
            onPreLoad?.Invoke(context);
            var name = Path.GetFileNameWithoutExtension(filename ?? "") is var n && n.Length > 0 ? n : "model";
            var files = new ModelFiles(modelBasePath);
            var data = ReadAll(stream);
            var names = new List<string> { name };
            if (!string.IsNullOrEmpty(fileExtension)) names.Add(name + "." + fileExtension.TrimStart('.'));
            foreach (var modelName in names) files.Add(modelName, data);
            return Load(context, names, files, wrapperGameObject, onLoad, onMaterialsLoad, onProgress, onError);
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
            onPreLoad?.Invoke(context);
            var files = new ModelFiles(null);
            var names = new List<string>();
            try
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.Length == 0 && entry.Name.Length == 0) continue;
                        using (var s = entry.Open()) files.Add(entry.FullName, AssetLoader.ReadAll(s));
                        if (AssimpNative.IsModelExtension(Path.GetExtension(entry.Name))) names.Add(entry.FullName);
                    }
            }
            catch (InvalidDataException) { }
            if (names.Count == 0) names.Add("(no model in the zip)");
            return AssetLoader.Load(context, names.Take(1).ToList(), files, wrapperGameObject, onLoad, onMaterialsLoad, onProgress, onError);
        }
    }
}
