using UnityEngine;

/// <summary>
/// The ground grid of the scene view: lines one unit apart on the XZ plane around the origin, drawn
/// for the camera given to Init only.
/// </summary>
public class SceneGrid : MonoBehaviour
{
    public Color GridColor = Color.white;

    /// <summary> Lines on each side of the origin </summary>
    public int HalfLineCount = 50;

    public float CellSize = 1f;

    private Camera targetCamera;

    private Material lineMaterial;

    public void Init(Camera camera)
    {
        targetCamera = camera;
        lineMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
    }

    private void OnRenderObject()
    {
        if (!targetCamera || Camera.current != targetCamera || !lineMaterial)
        {
            return;
        }
        float extent = HalfLineCount * CellSize;
        lineMaterial.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        GL.Color(GridColor);
        for (int i = -HalfLineCount; i <= HalfLineCount; i++)
        {
            float p = i * CellSize;
            GL.Vertex3(p, 0, -extent);
            GL.Vertex3(p, 0, extent);
            GL.Vertex3(-extent, 0, p);
            GL.Vertex3(extent, 0, p);
        }
        GL.End();
        GL.PopMatrix();
    }
}
