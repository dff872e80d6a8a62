using UnityEngine;

/// <summary>
/// 测试生成整圆环
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class DrawRing2D : MonoBehaviour {
	public int segments = 360; // 段数
	public float innerRadius = 2f; // 内半径
	public float outerRadius = 3f; // 外半径

	void Start() {
		LineRenderer lineRenderer = GetComponent<LineRenderer>();
		// The extra point repeats the first one so the line closes.
		lineRenderer.positionCount = segments + 1; // 为了闭合圆环，添加一个额外的点
		lineRenderer.useWorldSpace = false;

		float angle = 0f;
		float angleStep = 2 * Mathf.PI / segments;

		// 按内外半径的中间值设置圆环顶点
		for (int i = 0; i <= segments; i++) {
			// With Sin for x and Cos for y, the ring starts at the top and runs clockwise.
			float x = Mathf.Sin(angle) * (innerRadius + outerRadius) / 2;
			float y = Mathf.Cos(angle) * (innerRadius + outerRadius) / 2;
			lineRenderer.SetPosition(i, new Vector3(x, y, 0));
			angle += angleStep;
		}

		// The width is the radial gap; radii 2 and 3 give 1.
		lineRenderer.widthMultiplier = (outerRadius - innerRadius);
	}
}
