// Stand-in for the runtime-editor library (Battlehub Runtime Editor): its editor interface IRTE and
// its mesh batches, in the global namespace where the callers name them. Nothing is drawn: a batch
// keeps its mesh and material, and a transformed batch the matrices of its transforms, which
// Refresh recomputes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The runtime editor; the callers only keep a reference to it.</summary>
public interface IRTE { }

public abstract class RenderMeshesBatch
{
    internal readonly Mesh m_Mesh;
    internal readonly Material m_Material;
    protected RenderMeshesBatch(Mesh mesh, Material material) { m_Mesh = mesh; m_Material = material; }
    public abstract void Refresh();
}

public class RenderTransformedMeshesBatch : RenderMeshesBatch
{
    internal Matrix4x4[] m_Matrices = new Matrix4x4[0];
    public RenderTransformedMeshesBatch(Mesh mesh, Material material) : base(mesh, material) { }
    public List<Transform> Transforms { get; } = new List<Transform>();
    public override void Refresh() => m_Matrices = Transforms.Select(t => t.localToWorldMatrix).ToArray();
}
