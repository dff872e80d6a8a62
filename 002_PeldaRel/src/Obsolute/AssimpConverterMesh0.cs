/*
 * Converts the first mesh of an Assimp scene into a Unity mesh. Process hands that mesh to
 * process, which starts four Task.Run jobs. Each job fills one array of a shared MeshDataProvider
 * (normals, triangle indices, vertices, first UV channel) and sets its own CollectResult.isDone.
 * The calling thread waits in 100 ms sleeps until all four flags are set, then builds the Mesh,
 * names it and stores it in Object. Read Object only after Process returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assimp;
using UnityEngine;
using UnityEngine.Rendering;
using Mesh = UnityEngine.Mesh;

namespace Obsolute
{
    public class AssimpConverterMesh0 : AssimpConverter<Mesh>
    {
        /// <summary>
        /// Completion record for one background collect job. Each job sets isDone as its last step,
        /// after assigning its array.
        /// </summary>
        public class CollectResult
        {
            public float progress;

            public bool isDone;

            public bool hasError;

            public string message;

            /// <summary>
            /// Lets a job handle be tested as a bool, so !(jobNormal) in the wait loop means
            /// "normal job not done yet".
            /// </summary>
            public static implicit operator bool(CollectResult detail)
            {
                return detail.isDone;
            }
        }

        /// <summary>
        /// Shared target of the four jobs. Each job assigns a different field, so no two jobs write
        /// the same member.
        /// </summary>
        public class MeshDataProvider
        {
            public Vector3[] normals;

            public Vector3[]   vertices;

            public int[]       triangles;
            public IMUV        uv0;
        }

        /// <summary>
        /// Pairs a UV array with a channel number. collectUV sets only uv, so channel stays 0.
        /// </summary>
        public struct IMUV
        {
            public int channel;
            public Vector2[] uv;
        }

        /// <summary>
        /// Static switch shared by every converter instance. When true, process calls Mesh.Optimize
        /// after normals and UVs are set.
        /// </summary>
        public static bool Optimize = false;

        /// <summary>
        /// Meshes with this many vertices or more take 32-bit indices. The same value also bounds
        /// the random suffix used in unnamed mesh names.
        /// </summary>
        public const int MeshVertCountEdge = 65535;


        /// <summary>
        /// Converts only scene.Meshes[0] and ignores any further meshes. An empty Meshes list
        /// throws on the index.
        /// </summary>
        public override void Process(Scene scene)
        {
            process(scene.Meshes[0]);
        }

        private void process(Assimp.Mesh asmp_mesh)
        {
            var oriNormals = asmp_mesh.Normals;
            var oriFace = asmp_mesh.Faces;
            var oriVertices = asmp_mesh.Vertices;
            // Only texture coordinate channel 0 is read; collectUV converts each entry with
            // toVector2.
            var oriUVs = asmp_mesh.TextureCoordinateChannels[0];

            MeshDataProvider collected = new MeshDataProvider();

            CollectResult jobNormal = collectNormals(oriNormals, collected);
            CollectResult jobTriggle = collectTriangles(oriFace, collected);
            CollectResult jobVertices = collectVertices(oriVertices, collected);
            CollectResult jobUV = collectUV(oriUVs, collected);

            // The loop ends only once all four jobs have set isDone, and until then the calling
            // thread sleeps in 100 ms steps.
            while (!(jobNormal) || !(jobTriggle) || !(jobVertices) || !(jobUV))
            {
                
                System.Threading.Thread.Sleep(100);
            }

            Mesh mesh = new Mesh();
            // Meshes below the limit are filled in directly, for example 1,200 vertices. At 65,535
            // or more, the mesh switches to 32-bit indices so that it can hold them all.
            if (MeshVertCountEdge > collected.vertices.Length)
            {
                mesh.Clear();
                mesh.vertices = collected.vertices;
                // The third argument recomputes bounds from the vertices, so vertices must be
                // assigned before this call.
                mesh.SetTriangles(collected.triangles, 0, true);
            }
            else
            {
                mesh.Clear();
                // The index format is switched before vertices and triangles are assigned, so
                // indices of 65,535 and above are not limited by the default 16-bit format.
                mesh.indexFormat = IndexFormat.UInt32;
                mesh.vertices = collected.vertices;
                mesh.SetTriangles(collected.triangles, 0, true);
            }

            // Normals and UVs are set after the vertices, and Unity expects their lengths to match
            // the vertex count, e.g. 1,200 normals for 1,200 vertices.
            mesh.SetNormals(collected.normals);
            mesh.SetUVs(0, collected.uv0.uv);
            if (Optimize)
            {
                mesh.Optimize();
            }

            if (string.IsNullOrEmpty(asmp_mesh.Name))
            {
                // Random.Range with int bounds excludes the upper value, so the suffix runs from 0
                // to 65,534, e.g. mesh_4821. Two unnamed meshes can end up with the same name.
                mesh.name = string.Format("mesh_{0}", UnityEngine.Random.Range(0, MeshVertCountEdge));
            }
            else
            {
                mesh.name = asmp_mesh.Name;
            }

            Object = mesh;
        }

        /// <summary>
        /// IMUV is a struct, so the job first replaces collected.uv0 and then fills its array
        /// through the field, all on a pool thread.
        /// </summary>
        private CollectResult collectUV(List<Vector3D> oriUVs, MeshDataProvider collected)
        {
            CollectResult tsk = new CollectResult();

            Task.Run(() =>
            {
                int vtxCount = oriUVs.Count;
                collected.uv0 = new IMUV();
                collected.uv0.uv = new Vector2[vtxCount];
                for (int i = 0; i < vtxCount; i++)
                {
                    collected.uv0.uv[i] = oriUVs[i].toVector2();
                }

                tsk.isDone = true;
            });

            return tsk;
        }

        /// <summary>
        /// A pool thread copies each Assimp vertex into collected.vertices through toVector3, then
        /// marks the job done.
        /// </summary>
        private CollectResult collectVertices(List<Vector3D> oriVertices, MeshDataProvider collected)
        {
            CollectResult tsk = new CollectResult();

            Task.Run(() =>
            {
                int vtxCount = oriVertices.Count;
                collected.vertices = new Vector3[vtxCount];
                for (int i = 0; i < vtxCount; i++)
                {
                    collected.vertices[i] = oriVertices[i].toVector3();
                }

                tsk.isDone = true;
            });

            return tsk;
        }

        /// <summary>
        /// Flattens faces into one index list. Triangles pass through, quads are split into two
        /// triangles, and faces with any other index count add nothing.
        /// </summary>
        private CollectResult collectTriangles(List<Face> oriFace, MeshDataProvider collected)
        {
            CollectResult tsk = new CollectResult();
            Task.Run(() =>
            {
                List<int> list = new List<int>();
                //  set triangles
                int faceCount = oriFace.Count;

                for (int i = 0; i < faceCount; i++)
                {
                    Face face = oriFace[i];

                    var indices = face.Indices;
                    switch (face.IndexCount)
                    {
                        // Quad (a,b,c,d) becomes (a,b,c) and (c,d,a); e.g. indices 4,5,6,7 yield
                        // 4,5,6,6,7,4.
                        case 4:
                            list.AddRange(new int[6]
                            {
                                indices[0],
                                indices[1],
                                indices[2],
                                indices[2],
                                indices[3],
                                indices[0]
                            });
                            break;
                        case 3:
                            list.AddRange(new int[3]
                            {
                                indices[0],
                                indices[1],
                                indices[2]
                            });
                            break;
                    }
                }

                collected.triangles = list.ToArray();
                tsk.isDone = true;
            });

            return tsk;
        }

        /// <summary>
        /// Same pattern as collectVertices: a pool thread copies each Assimp normal into
        /// collected.normals, then marks the job done.
        /// </summary>
        CollectResult collectNormals(List<Vector3D> oriNormals, MeshDataProvider collected)
        {
            CollectResult tsk = new CollectResult();
            Task.Run(() =>
            {
                int normalCount = oriNormals.Count;
                collected.normals = new Vector3[normalCount];
                for (int i = 0; i < normalCount; i++)
                {
                    collected.normals[i] = oriNormals[i].toVector3();
                }

                tsk.isDone = true;
            });
            return tsk;
        }
    }

}
