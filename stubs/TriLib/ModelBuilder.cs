// Part of the TriLib stand-in: builds the GameObjects of a scene that the Open Asset Import Library
// read (AssimpNative.cs), in the Unity stand-in: one GameObject per node with its local transform,
// a MeshFilter and MeshRenderer per mesh (on the node when it holds one mesh, else on a child per
// mesh), materials with their name, diffuse colour and texture (named by its file, its pixels read
// when the file is there), and an AssetUnloader on the root listing what was made.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using N = TriLibCore.AssimpNative;

namespace TriLibCore
{
    static class ModelBuilder
    {
        public static GameObject Build(System.IntPtr scenePtr, ModelFiles files, GameObject wrapper)
        {
            var scene = Marshal.PtrToStructure<N.Scene>(scenePtr);
            var made = new List<Object>();
            var materials = new Material[scene.NumMaterials];
            for (int i = 0; i < materials.Length; i++)
                materials[i] = BuildMaterial(Marshal.ReadIntPtr(scene.Materials, i * System.IntPtr.Size), files, made);
            var meshes = new Mesh[scene.NumMeshes];
            var meshMaterials = new Material[scene.NumMeshes];
            for (int i = 0; i < meshes.Length; i++)
            {
                var ptr = Marshal.ReadIntPtr(scene.Meshes, i * System.IntPtr.Size);
                meshes[i] = BuildMesh(ptr, out var materialIndex);
                meshMaterials[i] = materialIndex < materials.Length ? materials[materialIndex] : null;
                made.Add(meshes[i]);
            }
            var root = BuildNode(scene.RootNode, wrapper ? wrapper.transform : null, meshes, meshMaterials);
            root.AddComponent<AssetUnloader>().Allocations.AddRange(made);
            return root;
        }

        static GameObject BuildNode(System.IntPtr node, Transform parent, Mesh[] meshes, Material[] materials)
        {
            var go = new GameObject(N.ReadString(node));
            go.transform.SetParent(parent, false);
            N.aiDecomposeMatrix(node + N.NodeTransformation, out var s, out var r, out var p);
            go.transform.localPosition = new Vector3(p.X, p.Y, p.Z);
            go.transform.localRotation = new Quaternion(r.X, r.Y, r.Z, r.W);
            go.transform.localScale = new Vector3(s.X, s.Y, s.Z);
            var links = Marshal.PtrToStructure<N.NodeLinks>(node + N.NodeLinksOffset);
            for (int i = 0; i < links.NumMeshes; i++)
            {
                var index = Marshal.ReadInt32(links.Meshes, i * 4);
                var holder = go;
                if (links.NumMeshes > 1)
                {
                    holder = new GameObject(meshes[index].name);
                    holder.transform.SetParent(go.transform, false);
                }
                holder.AddComponent<MeshFilter>().sharedMesh = meshes[index];
                holder.AddComponent<MeshRenderer>().sharedMaterial = materials[index];
            }
            for (int i = 0; i < links.NumChildren; i++)
                BuildNode(Marshal.ReadIntPtr(links.Children, i * System.IntPtr.Size), go.transform, meshes, materials);
            return go;
        }

        static Vector3[] Vectors(System.IntPtr ptr, int count)
        {
            var f = new float[count * 3];
            Marshal.Copy(ptr, f, 0, f.Length);
            var v = new Vector3[count];
            for (int i = 0; i < count; i++) v[i] = new Vector3(f[3 * i], f[3 * i + 1], f[3 * i + 2]);
            return v;
        }

        /// <summary>Faces that are not triangles (points, lines) are left out.</summary>
        static Mesh BuildMesh(System.IntPtr ptr, out uint materialIndex)
        {
            var m = Marshal.PtrToStructure<N.Mesh>(ptr);
            materialIndex = m.MaterialIndex;
            var n = (int)m.NumVertices;
            var mesh = new Mesh { name = N.ReadString(ptr + N.MeshName) };
            mesh.vertices = Vectors(m.Vertices, n);
            if (m.Normals != System.IntPtr.Zero) mesh.normals = Vectors(m.Normals, n);
            if (m.TextureCoords[0] != System.IntPtr.Zero)
            {
                var uv = Vectors(m.TextureCoords[0], n);
                mesh.uv = System.Array.ConvertAll(uv, t => new Vector2(t.x, t.y));
            }
            var triangles = new List<int>();
            var faceSize = Marshal.SizeOf(typeof(N.Face));
            for (int i = 0; i < m.NumFaces; i++)
            {
                var face = Marshal.PtrToStructure<N.Face>(m.Faces + i * faceSize);
                if (face.NumIndices != 3) continue;
                for (int k = 0; k < 3; k++) triangles.Add(Marshal.ReadInt32(face.Indices, k * 4));
            }
            mesh.triangles = triangles.ToArray();
            return mesh;
        }

        static Material BuildMaterial(System.IntPtr ptr, ModelFiles files, List<Object> made)
        {
            var material = new Material(Shader.Find("Standard")) { name = N.MaterialName(ptr) ?? "" };
            if (N.MaterialColor(ptr, "$clr.diffuse", out var c) || N.MaterialColor(ptr, "$clr.base", out c))
                material.color = new Color(c.R, c.G, c.B, c.A);
            made.Add(material);
            var file = N.MaterialTexture(ptr, 1) ?? N.MaterialTexture(ptr, 12);
            if (string.IsNullOrEmpty(file)) return material;
            var texture = new Texture2D(1, 1) { name = Path.GetFileName(file.Replace('\\', '/')) };
            using (var stream = files.Open(file))
                if (stream != null) texture.LoadImage(AssetLoader.ReadAll(stream));
            material.mainTexture = texture;
            made.Add(texture);
            return material;
        }
    }
}
