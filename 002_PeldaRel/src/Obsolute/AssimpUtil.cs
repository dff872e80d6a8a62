/*
 * Imports a model file with Assimp and turns it into a Unity GameObject hierarchy. LoadMeshFrom
 * creates a root object and imports the scene. When the scene has meshes, LoadMeshes gets the mesh
 * converter from AssimpConverterFactory, converts the first mesh and attaches it to one child with
 * a MeshFilter and a MeshRenderer using the given material. DecompressDetails holds one TaskDetail
 * per asset kind and records the mesh step's message and completion. CreateMeshFrom and CreateMesh
 * form a separate path that copies data on pool threads and waits on flags before building an
 * optimized Mesh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Assimp;
using UnityEngine;
using Mesh = UnityEngine.Mesh;
using Material = UnityEngine.Material;
using Object = UnityEngine.Object;

namespace Obsolute
{
    public static class AssimpUtil
    {
        /// <summary>
        /// Progress record for one import step. Converting it to bool yields isDone, the same as
        /// the converter's CollectResult.
        /// </summary>
        private class TaskDetail
        {
            public float progress;

            public bool isDone;

            public bool hasError;

            public string message;

            public static implicit operator bool(TaskDetail detail)
            {
                return detail.isDone;
            }
        }

        /// <summary>
        /// Holds one TaskDetail per asset kind, all created in the constructor so none is null.
        /// isDone is true only when all six steps report done.
        /// </summary>
        private class DecompressDetails
        {
            public TaskDetail meshTask;

            public TaskDetail matTask;

            public TaskDetail texTask;

            public TaskDetail animTask;

            public TaskDetail lightTask;

            public TaskDetail cameraTask;

            public bool isDone => meshTask.isDone && matTask.isDone && texTask.isDone && animTask.isDone && lightTask.isDone && cameraTask.isDone;

            public DecompressDetails()
            {
                meshTask = new TaskDetail();
                matTask = new TaskDetail();
                texTask = new TaskDetail();
                animTask = new TaskDetail();
                lightTask = new TaskDetail();
                cameraTask = new TaskDetail();
            }
        }

        public static GameObject LoadMeshFrom(string fileName, Material defaultMaterial)
        {
            // The root is named after the file without folder or extension, e.g. models/chair.fbx
            // gives root_chair.
            GameObject root = new GameObject("root_" + Path.GetFileNameWithoutExtension(fileName));
            DecompressDetails detail = new DecompressDetails();
            AssimpContext assimpContext = new AssimpContext();
            // ImportFile runs synchronously, so the whole import happens on the calling thread
            // before any mesh work starts.
            Scene scene = assimpContext.ImportFile(fileName);
            if (scene.HasMeshes)
            {
                LoadMeshes(defaultMaterial, root, scene, detail);
            }
            else
            {
                UnityEngine.Debug.Log("Meshes not found");
            }
            // Logs the mesh step's message. If the scene had no meshes, LoadMeshes never ran and
            // the message is still null.
            UnityEngine.Debug.Log(detail.meshTask.message);
            return root;
        }

        private static void LoadMeshes(Material defaultMaterial, GameObject root, Scene scene, DecompressDetails details)
        {
            AssimpConverterFactory factory = new AssimpConverterFactory();
            // GetConverter<Mesh> matches on the type name and returns an AssimpConverterMesh0.
            // Process then blocks until that converter's background jobs finish.
            AssimpConverter<Mesh> converter = factory.GetConverter<Mesh>();
            Assimp.Mesh firstMesh = scene.Meshes[0];
            // Process converts scene.Meshes[0] only, so exactly one child object is created
            // whatever the mesh count.
            converter.Process(scene);
            Mesh mesh = converter.Object;
            GameObject item = new GameObject(mesh.name);
            // Fallback name when the mesh name is empty; it is always Node_1 because the index is
            // fixed.
            if (string.IsNullOrEmpty(item.name))
            {
                item.name = string.Format("Node_{0}", 1);
            }
            item.transform.SetParent(root.transform);
            item.AddComponent<MeshFilter>().mesh = mesh;
            item.AddComponent<MeshRenderer>().material = defaultMaterial;
            // The message counts every scene mesh, e.g. "load meshes 3" for a three-mesh scene,
            // although only the first was converted.
            details.meshTask.message = string.Format("load meshes {0}", scene.MeshCount);
            details.meshTask.isDone = true;
        }

        [Obsolete]
        private static Mesh CreateMeshFrom(Assimp.Mesh asmp_mesh, Action onfinish)
        {
            int vertexCount_ = asmp_mesh.VertexCount;
            int norCount_ = asmp_mesh.Normals.Count;

            AssimpConverterMesh0.MeshDataProvider provider = new AssimpConverterMesh0.MeshDataProvider();
            bool vertex = false;
            bool triangles = false;
            bool normals = false;
            var arr = new[] { false, false, false };
            CollectVertexs(asmp_mesh, provider, arr);
            CollectTriangles(asmp_mesh, provider, arr);
            CollectNormals(asmp_mesh, provider, arr);
            while (!vertex || !triangles || !normals)
            {
                vertex = arr[0];
                triangles = arr[1];
                normals = arr[2];
                System.Threading.Thread.Sleep(100);
            }

            Mesh mesh = new Mesh();
            mesh.Clear();
            mesh.vertices = provider.vertices;
            mesh.SetTriangles(provider.triangles, 0, true);
            mesh.SetNormals(provider.normals);
            mesh.Optimize();
            mesh.name = asmp_mesh.Name;
            // Logs the Assimp counts, then the counts read back from the Unity mesh, so the two
            // can be compared after conversion.
            UnityEngine.Debug.Log($"Ori:VertexCount={vertexCount_},NorCount={norCount_},triCount={provider.triangles.Length} ");
            UnityEngine.Debug.Log($"Mesh:VertexCount={mesh.vertexCount},NorCount={mesh.normals.Length},triCount={provider.triangles.Length} ");
            return mesh;
        }

        /// <summary>
        /// Copies normals component by component on a pool thread, then sets arr[2], the slot the
        /// caller waits on.
        /// </summary>
        private static void CollectNormals(Assimp.Mesh asmp_mesh, AssimpConverterMesh0.MeshDataProvider data, bool[] arr)
        {
            Task.Run(() =>
            {
                int count = asmp_mesh.Normals.Count;
                data.normals = new Vector3[count];
                for (int i = 0; i < count; i++)
                {
                    Vector3D vector3D = asmp_mesh.Normals[i];
                    data.normals[i] = new Vector3(vector3D.X, vector3D.Y, vector3D.Z);
                }
                UnityEngine.Debug.Log(string.Format("Nor Copy Finished: {0}", asmp_mesh.Normals.Count));
                arr[2] = true;
            });
        }

        /// <summary>
        /// Uses the same face flattening as the converter: quads become (0,1,2) and (2,3,0),
        /// triangles pass through, and other face sizes are dropped. Sets resultArr[1] once
        /// data.triangles is assigned.
        /// </summary>
        private static void CollectTriangles(Assimp.Mesh asmp_mesh, AssimpConverterMesh0.MeshDataProvider data, bool[] resultArr)
        {
            Task.Run(() =>
            {
                List<int> list = new List<int>();
                int faceCount = asmp_mesh.FaceCount;
                for (int i = 0; i < faceCount; i++)
                {
                    Face face = asmp_mesh.Faces[i];
                    List<int> indices = face.Indices;
                    if (face.IndexCount == 4)
                    {
                        list.AddRange(new int[6]
                        {
                            indices[0],
                            indices[1],
                            indices[2],
                            indices[2],
                            indices[3],
                            indices[0]
                        });
                    }
                    else if (face.IndexCount == 3)
                    {
                        list.AddRange(new int[3]
                        {
                            indices[0],
                            indices[1],
                            indices[2]
                        });
                    }
                }

                data.triangles = list.ToArray();
                UnityEngine.Debug.Log(string.Format("Triangles Copy Finished {0}", asmp_mesh.Faces.Count));
                resultArr[1] = true;
            });
        }

        /// <summary>
        /// Copies vertex positions into data.vertices on a pool thread and sets arr[0] after the
        /// array is filled.
        /// </summary>
        private static void CollectVertexs(Assimp.Mesh asmp_mesh, AssimpConverterMesh0.MeshDataProvider data, bool[] arr)
        {
            Task.Run(() =>
            {
                int vertexCount = asmp_mesh.VertexCount;
                data.vertices = new Vector3[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    Vector3D vector3D = asmp_mesh.Vertices[i];
                    data.vertices[i] = new Vector3(vector3D.X, vector3D.Y, vector3D.Z);
                }
                UnityEngine.Debug.Log(string.Format("Triangles Copy Finished{0}", asmp_mesh.Vertices.Count));
                arr[0] = true;
            });
        }

        /// <summary>
        /// Self-contained variant that keeps its buffers in locals captured by three Task.Run
        /// lambdas instead of a MeshDataProvider. The normal and vertex arrays are allocated up
        /// front from the Assimp counts. triangles stays null until its task assigns the flattened
        /// list. The thread blocks in 100 ms sleeps until v1, v2 and v3 are all set.
        /// </summary>
        private static Mesh CreateMesh(Assimp.Mesh asmp_mesh)
        {
            int vertexCount = asmp_mesh.VertexCount;
            int norCount = asmp_mesh.Normals.Count;

            Vector3[] normals = new Vector3[norCount];
            Vector3[] points = new Vector3[vertexCount];
            int[] triangles = null;
            var v1 = false;
            var v2 = false;
            var v3 = false;
            Task.Run(() =>
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    Vector3D vector3D = asmp_mesh.Vertices[i];
                    points[i] = new Vector3(vector3D.X, vector3D.Y, vector3D.Z);
                }
                UnityEngine.Debug.Log(string.Format("Triangles Copy Finished{0}", asmp_mesh.Vertices.Count));
                v1 = true;
            });
            // Only the second task appends to tris, so the list is never written from two threads.
            List<int> tris = new List<int>();
            int faceCount = asmp_mesh.FaceCount;
            Task.Run(() =>
            {
                for (int i = 0; i < faceCount; i++)
                {
                    Face face = asmp_mesh.Faces[i];
                    List<int> indices = face.Indices;
                    if (face.IndexCount == 4)
                    {
                        tris.AddRange(new int[6]
                        {
                            indices[0],
                            indices[1],
                            indices[2],
                            indices[2],
                            indices[3],
                            indices[0]
                        });
                    }
                    else if (face.IndexCount == 3)
                    {
                        tris.AddRange(new int[3]
                        {
                            indices[0],
                            indices[1],
                            indices[2]
                        });
                    }
                }

                triangles = tris.ToArray();
                UnityEngine.Debug.Log(string.Format("Triangles Copy Finished {0}", asmp_mesh.Faces.Count));
                v2 = true;
            });

            Task.Run(() =>
            {
                for (int i = 0; i < norCount; i++)
                {
                    Vector3D vector3D = asmp_mesh.Normals[i];
                    normals[i] = new Vector3(vector3D.X, vector3D.Y, vector3D.Z);
                }
                UnityEngine.Debug.Log(string.Format("Nor Copy Finished: {0}", asmp_mesh.Normals.Count));
                v3 = true;
            });
            while (!v1 || !v2 || !v3)
            {
                System.Threading.Thread.Sleep(100);
            }
            Mesh mesh = new Mesh();
            mesh.Clear();
            mesh.vertices = points;
            mesh.SetTriangles(triangles, 0, true);
            mesh.SetNormals(normals);
            // Unlike the converter, this path always calls Optimize, independent of
            // AssimpConverterMesh0.Optimize.
            mesh.Optimize();
            return mesh;
        }
    }

}
