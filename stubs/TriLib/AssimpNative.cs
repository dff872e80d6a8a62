// Part of the TriLib stand-in: the import itself is handed to the Open Asset Import Library
// (Debian's libassimp5) through its C API (aiImportFileExWithProperties, aiReleaseImport,
// aiGetErrorString, the material getters). Mono maps the library name "assimp" to libassimp.so.5
// (UnityStubs.dll.config). The model's own file is read from memory; the files it names (OBJ
// material libraries, glTF buffers, textures) from the other files given, else from its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace TriLibCore
{
    static class AssimpNative
    {
        const string Lib = "assimp";
        // Triangulate | JoinIdenticalVertices | MakeLeftHanded (Unity's axes) | GenSmoothNormals | FlipWindingOrder
        const uint PostProcess = 0x8 | 0x2 | 0x4 | 0x40 | 0x1000000;

        [DllImport(Lib)] static extern IntPtr aiImportFileExWithProperties(byte[] file, uint flags, IntPtr fileSystem, IntPtr properties);
        [DllImport(Lib)] static extern int aiIsExtensionSupported(byte[] extension);
        [DllImport(Lib)] public static extern void aiReleaseImport(IntPtr scene);
        [DllImport(Lib)] static extern IntPtr aiGetErrorString();
        [DllImport(Lib)] public static extern void aiDecomposeMatrix(IntPtr matrix, out Vec3 scaling, out Quat rotation, out Vec3 position);
        [DllImport(Lib)] static extern int aiGetMaterialString(IntPtr material, byte[] key, uint type, uint index, IntPtr str);
        [DllImport(Lib)] public static extern int aiGetMaterialColor(IntPtr material, byte[] key, uint type, uint index, out Color4 color);
        [DllImport(Lib)] static extern int aiGetMaterialTexture(IntPtr material, int textureType, uint index, IntPtr path,
            IntPtr mapping, IntPtr uvIndex, IntPtr blend, IntPtr op, IntPtr mapMode, IntPtr flags);

        public struct Vec3 { public float X, Y, Z; }
        public struct Quat { public float W, X, Y, Z; }
        public struct Color4 { public float R, G, B, A; }

        /// <summary>struct aiScene, up to the members read here.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Scene
        {
            public uint Flags;
            public IntPtr RootNode;
            public uint NumMeshes;
            public IntPtr Meshes;
            public uint NumMaterials;
            public IntPtr Materials;
        }

        /// <summary>struct aiNode after its name (an aiString: a 4-byte length and 1024 bytes).</summary>
        public const int NodeTransformation = 1028;
        [StructLayout(LayoutKind.Sequential)]
        public struct NodeLinks
        {
            public IntPtr Parent;
            public uint NumChildren;
            public IntPtr Children;
            public uint NumMeshes;
            public IntPtr Meshes;
        }
        public const int NodeLinksOffset = 1096;

        /// <summary>struct aiMesh, up to its name.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Mesh
        {
            public uint PrimitiveTypes;
            public uint NumVertices;
            public uint NumFaces;
            public IntPtr Vertices;
            public IntPtr Normals;
            public IntPtr Tangents;
            public IntPtr Bitangents;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public IntPtr[] Colors;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public IntPtr[] TextureCoords;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public uint[] NumUVComponents;
            public IntPtr Faces;
            public uint NumBones;
            public IntPtr Bones;
            public uint MaterialIndex;
        }
        public static readonly int MeshName = Marshal.SizeOf(typeof(Mesh));

        /// <summary>struct aiFace.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Face
        {
            public uint NumIndices;
            public IntPtr Indices;
        }

        static byte[] Z(string s) => Encoding.UTF8.GetBytes(s + "\0");

        /// <summary>An aiString: its byte length, then its UTF-8 bytes.</summary>
        public static string ReadString(IntPtr str)
        {
            var length = Marshal.ReadInt32(str);
            var bytes = new byte[Math.Min(Math.Max(length, 0), 1023)];
            Marshal.Copy(str + 4, bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }

        static string WithString(Func<IntPtr, int> get)
        {
            var str = Marshal.AllocHGlobal(1028);
            try { return get(str) == 0 ? ReadString(str) : null; }
            finally { Marshal.FreeHGlobal(str); }
        }

        public static bool IsModelExtension(string extension) => extension.Length > 1 && aiIsExtensionSupported(Z(extension)) != 0;

        public static string MaterialName(IntPtr material) =>
            WithString(s => aiGetMaterialString(material, Z("?mat.name"), 0, 0, s));

        public static bool MaterialColor(IntPtr material, string key, out Color4 color) =>
            aiGetMaterialColor(material, Z(key), 0, 0, out color) == 0;

        /// <summary>The material's first texture of a type (1 diffuse, 12 base colour), or null.</summary>
        public static string MaterialTexture(IntPtr material, int type) =>
            WithString(s => aiGetMaterialTexture(material, type, 0, s, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));

        /// <summary>Imports the model; the scene is released with aiReleaseImport. Throws with assimp's error.</summary>
        public static IntPtr Import(string modelName, ModelFiles files)
        {
            var io = new FileIO(files);
            try
            {
                var scene = aiImportFileExWithProperties(Z(modelName), PostProcess, io.Handle, IntPtr.Zero);
                if (scene == IntPtr.Zero)
                    throw new IOException(PtrToUtf8(aiGetErrorString()));
                return scene;
            }
            finally { io.Dispose(); }
        }

        static string PtrToUtf8(IntPtr p)
        {
            if (p == IntPtr.Zero) return "";
            var bytes = new List<byte>();
            for (int i = 0; ; i++)
            {
                var b = Marshal.ReadByte(p, i);
                if (b == 0) break;
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        /// <summary>An aiFileIO whose files are .NET streams from ModelFiles.</summary>
        sealed class FileIO : IDisposable
        {
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr OpenProc(IntPtr io, IntPtr path, IntPtr mode);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void CloseProc(IntPtr io, IntPtr file);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate UIntPtr ReadProc(IntPtr file, IntPtr buffer, UIntPtr size, UIntPtr count);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate UIntPtr TellProc(IntPtr file);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int SeekProc(IntPtr file, UIntPtr offset, int origin);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FlushProc(IntPtr file);

            readonly ModelFiles files;
            readonly Dictionary<IntPtr, Stream> open = new Dictionary<IntPtr, Stream>();
            readonly List<Delegate> keep = new List<Delegate>();
            readonly IntPtr[] fileProcs;
            public readonly IntPtr Handle;

            IntPtr Pointer(Delegate d) { keep.Add(d); return Marshal.GetFunctionPointerForDelegate(d); }

            public FileIO(ModelFiles files)
            {
                this.files = files;
                // The aiFile table gets no Write procedure and a Flush that does nothing, so files
                // opened through it can only be read.
                ReadProc read = Read;
                TellProc tell = f => (UIntPtr)open[f].Position;
                TellProc size = f => (UIntPtr)open[f].Length;
                SeekProc seek = Seek;
                // aiFile: Read, Write, Tell, FileSize, Seek, Flush, UserData
                fileProcs = new[] { Pointer(read), IntPtr.Zero, Pointer(tell), Pointer(size), Pointer(seek), Pointer((FlushProc)(f => { })), IntPtr.Zero };
                // aiFileIO: Open, Close, UserData
                Handle = Marshal.AllocHGlobal(3 * IntPtr.Size);
                Marshal.WriteIntPtr(Handle, 0, Pointer((OpenProc)Open));
                Marshal.WriteIntPtr(Handle, IntPtr.Size, Pointer((CloseProc)Close));
                Marshal.WriteIntPtr(Handle, 2 * IntPtr.Size, IntPtr.Zero);
            }

            /// <summary>
            /// The mode assimp passes is ignored and every file opens for reading; returning null
            /// for a missing name is how an aiFileIO Open reports failure.
            /// </summary>
            IntPtr Open(IntPtr io, IntPtr path, IntPtr mode)
            {
                var stream = files.Open(PtrToUtf8(path));
                if (stream == null) return IntPtr.Zero;
                var file = Marshal.AllocHGlobal(fileProcs.Length * IntPtr.Size);
                Marshal.Copy(fileProcs, 0, file, fileProcs.Length);
                open[file] = stream;
                return file;
            }

            void Close(IntPtr io, IntPtr file)
            {
                if (!open.TryGetValue(file, out var stream)) return;
                stream.Dispose();
                open.Remove(file);
                Marshal.FreeHGlobal(file);
            }

            UIntPtr Read(IntPtr file, IntPtr buffer, UIntPtr size, UIntPtr count)
            {
                var stream = open[file];
                long itemSize = (long)size, wanted = itemSize * (long)count;
                if (itemSize == 0 || wanted == 0) return UIntPtr.Zero;
                var bytes = new byte[Math.Min(wanted, stream.Length - stream.Position)];
                int got = 0, n;
                while (got < bytes.Length && (n = stream.Read(bytes, got, bytes.Length - got)) > 0) got += n;
                Marshal.Copy(bytes, 0, buffer, got);
                return (UIntPtr)(ulong)(got / itemSize);
            }

            int Seek(IntPtr file, UIntPtr offset, int origin)
            {
                var stream = open[file];
                var position = (origin == 0 ? 0 : origin == 1 ? stream.Position : stream.Length) + (long)(ulong)offset;
                if (position < 0 || position > stream.Length) return -1;
                stream.Position = position;
                return 0;
            }

            public void Dispose()
            {
                foreach (var file in new List<IntPtr>(open.Keys)) Close(IntPtr.Zero, file);
                Marshal.FreeHGlobal(Handle);
            }
        }
    }

    /// <summary>The files a model import may read: some held in memory by name, the rest in the model's folder.</summary>
    sealed class ModelFiles
    {
        readonly Dictionary<string, byte[]> memory = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly string folder;

        public ModelFiles(string folder) { this.folder = folder; }

        public void Add(string name, byte[] data) => memory[Clean(name)] = data;

        static string Clean(string name)
        {
            name = name.Replace('\\', '/');
            while (name.StartsWith("./")) name = name.Substring(2);
            return name;
        }

        public Stream Open(string name)
        {
            name = Clean(name);
            if (memory.TryGetValue(name, out var data)) return new MemoryStream(data, false);
            if (string.IsNullOrEmpty(folder) && !Path.IsPathRooted(name)) return null;
            var path = Path.Combine(folder ?? "", name);
            return File.Exists(path) ? File.OpenRead(path) : null;
        }
    }
}
