// Stand-in for AssimpNet (namespace Assimp): AssimpContext.ImportFile and the scene, mesh, face and
// vector types it returns. This stand-in reads Wavefront OBJ files (positions, texture coordinates,
// normals, polygon faces; one mesh per object or group); any other format throws AssimpException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Assimp
{
    public struct Vector3D
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public sealed class Face
    {
        public List<int> Indices { get; } = new List<int>();
        public int IndexCount => Indices.Count;
    }

    public sealed class Mesh
    {
        public string Name { get; set; } = "";
        public List<Vector3D> Vertices { get; } = new List<Vector3D>();
        public List<Vector3D> Normals { get; } = new List<Vector3D>();
        public List<Face> Faces { get; } = new List<Face>();
        /// <summary>
        /// This stub has only one texture-coordinate channel, where AssimpNet's Mesh has eight, so
        /// any channel index past 0 throws here.
        /// </summary>
        public List<Vector3D>[] TextureCoordinateChannels { get; } = { new List<Vector3D>() };
        public int VertexCount => Vertices.Count;
        public int FaceCount => Faces.Count;
    }

    public sealed class Scene
    {
        public List<Mesh> Meshes { get; } = new List<Mesh>();
        public int MeshCount => Meshes.Count;
        public bool HasMeshes => Meshes.Count > 0;
    }

    public class AssimpException : Exception
    {
        public AssimpException(string message) : base(message) { }
    }

    public class AssimpContext : IDisposable
    {
        public Scene ImportFile(string file)
        {
            if (!File.Exists(file)) throw new FileNotFoundException("Model file not found", file);
            if (!string.Equals(Path.GetExtension(file), ".obj", StringComparison.OrdinalIgnoreCase))
                throw new AssimpException("Unsupported model format: " + Path.GetExtension(file));
            return ReadObj(File.ReadAllLines(file));
        }

        public void Dispose() { }

        static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>Each face corner becomes its own vertex, with its normal and coordinates beside it.</summary>
        static Scene ReadObj(string[] lines)
        {
            var positions = new List<Vector3D>();
            var normals = new List<Vector3D>();
            var coords = new List<Vector3D>();
            var scene = new Scene();
            Mesh mesh = null;
            string name = "";

            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // Other statements, such as mtllib and usemtl, are skipped, so no material is
                // read, whereas Assimp's own OBJ reader loads materials.
                switch (parts[0])
                {
                    case "v":
                        positions.Add(new Vector3D(F(parts[1]), F(parts[2]), F(parts[3])));
                        break;
                    case "vn":
                        normals.Add(new Vector3D(F(parts[1]), F(parts[2]), F(parts[3])));
                        break;
                    case "vt":
                        coords.Add(new Vector3D(F(parts[1]), parts.Length > 2 ? F(parts[2]) : 0, parts.Length > 3 ? F(parts[3]) : 0));
                        break;
                    case "o":
                    case "g":
                        name = parts.Length > 1 ? string.Join(" ", parts, 1, parts.Length - 1) : "";
                        mesh = null;
                        break;
                    case "f":
                        if (mesh == null)
                        {
                            mesh = new Mesh { Name = name };
                            scene.Meshes.Add(mesh);
                        }
                        var face = new Face();
                        for (int i = 1; i < parts.Length; i++)
                        {
                            var refs = parts[i].Split('/');
                            mesh.Vertices.Add(Pick(positions, refs[0]));
                            if (refs.Length > 1 && refs[1].Length > 0) mesh.TextureCoordinateChannels[0].Add(Pick(coords, refs[1]));
                            if (refs.Length > 2 && refs[2].Length > 0) mesh.Normals.Add(Pick(normals, refs[2]));
                            face.Indices.Add(mesh.Vertices.Count - 1);
                        }
                        mesh.Faces.Add(face);
                        break;
                }
            }
            return scene;
        }

        /// <summary>OBJ indices count from 1; negative ones count back from the last element read.</summary>
        static Vector3D Pick(List<Vector3D> list, string index)
        {
            int i = int.Parse(index, CultureInfo.InvariantCulture);
            return list[i > 0 ? i - 1 : list.Count + i];
        }
    }
}
