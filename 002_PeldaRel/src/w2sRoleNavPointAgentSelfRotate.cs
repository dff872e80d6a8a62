/*
 * Rotate handle for a nav point. Each frame it ray-tests the scene camera's pointer ray against
 * its collider and colours its arrow material to match. While the left button is held, the colour
 * stays as decided at the press, so dragging off the handle keeps it lit. Otherwise the colour
 * follows hover. lightOn records the last colour applied, which the owning agent reads.
 */
using UnityEngine;

public class w2sRoleNavPointAgentSelfRotate : MonoBehaviour
{
	[SerializeField] private Collider body;
	[SerializeField] private Color notActived = new Color(63, 63, 70, 255) / 255;
	[SerializeField] private Color actived = new Color(85, 140, 250, 256) / 255;

	private Ray specialRay = new Ray(Vector3.zero, Vector3.up);

	private Material mat;
	private bool pressedRes;
	private bool lightOn;

	private void Update()
	{
		// The hit result is sampled only on the frame the button goes down.
		if (UserInputUtility.GetDown(0))
		{
			pressedRes = RayTestResult();
		}

		if (UserInputUtility.Get(0))
		{
			if (pressedRes) SetColorActive();
			else SetColorDeActive();
		}
		else
		{
			if (RayTestResult()) SetColorActive();
			else SetColorDeActive();
		}
	}

	public void SetColorActive()
	{
		SetMaterialColor(actived);
		lightOn = true;
	}

	public void SetColorDeActive()
	{
		SetMaterialColor(notActived);
		lightOn = false;
	}

	private void SetMaterialColor(Color color)
	{
		// The material is resolved lazily. Without an assigned body it falls back to the
		// forwardArrow child's MeshCollider, and reading .material gives this renderer its own
		// copy, so only this handle is recoloured.
		if (mat == null)
		{
			if (body == null)
			{
				body = transform.Find("RotatePoint/forwardArrow").GetComponent<MeshCollider>();
			}
			if (body != null)
			{
				var meshr = body.GetComponent<MeshRenderer>();
				mat = meshr.material;
			}
		}

		if (mat != null)
		{
			mat.color = color;
		}
		else
		{
			EvravelDebug.TipsError("旋转组件的材质是空的, 无法对其颜色进行赋值");
		}
	}

	public bool IsPointerHovered()
	{
		if (!body) return false;

		// Counts as hovered only while the left button is down and the ray hits the body.
		return Input.GetMouseButton(0) && RayTestResult();
	}

	public bool LightOn() => lightOn;

	private bool RayTestResult()
	{
		UpdateRayInfo();

		if (body.Raycast(specialRay, out RaycastHit hit, 65535f))
		{
			return true;
		}

		return false;
	}

	private void UpdateRayInfo()
	{
		specialRay = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
	}
}
