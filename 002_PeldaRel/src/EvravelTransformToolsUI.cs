/*
 * Keeps a UI gizmo over a 3D target. Each Update places the overlay at the target's screen point
 * and projects the world X and Z unit axes through hostCamera. The Right and Forward handles are
 * moved `distance` pixels along those projected directions and turned to face them. Up always sits
 * straight above the centre. SetTarget picks the object to follow and hides the gizmo when there
 * is none.
 */
using PeldaRel;

using UnityEngine;

public class EvravelTransformToolsUI : RectMonoBehaviour
{
	public Camera hostCamera;
	public Transform target;
	[SerializeField] UnityEngine.UI.Graphic Up;
	[SerializeField] UnityEngine.UI.Graphic Right;
	[SerializeField] UnityEngine.UI.Graphic Forward;
	[SerializeField] UnityEngine.UI.Graphic Rotate;
    [SerializeField] float distance = 150;

	void Update()
	{
		ManualUpdate();
	}

	public void ManualUpdate()
	{
		// With no target the overlay keeps its last position.
		if(!target) return;
		// WorldToScreenPoint returns a Vector3, and converting it to Vector2 drops the depth.
		Vector2 screenPos = hostCamera.WorldToScreenPoint(target.position);
		Rect.anchoredPosition = screenPos;
		Vector2 screenRight   = hostCamera.WorldToScreenPoint(target.position + Vector3.right);
		var axisRight     = screenRight - screenPos;
		Vector2 screenForward = hostCamera.WorldToScreenPoint(target.position + Vector3.forward);
		var axisForward   = screenForward - screenPos;
		UpdateLocation(Right.rectTransform, axisRight, distance);
		UpdateLocation(Forward.rectTransform, axisForward, distance);
		Up.rectTransform.anchoredPosition = Vector2.up * distance;
	}

	private void UpdateLocation(RectTransform target, Vector2 axis, float distance)
	{
		// When an axis is seen end-on its projection is zero, so normalized is zero and the handle
		// sits at the centre.
		axis              = axis.normalized;
        target.anchoredPosition = axis * distance;
		target.transform.localEulerAngles = Vector3.forward * AxisToAngle(axis);
	}

	private float AxisToAngle(Vector2 axis)
	{
		// Vector2.Angle is unsigned (0 to 180), so angles pointing right are negated into
		// clockwise Z rotations; for example (1,0) gives 90, then -90, turning an upward handle to
		// point right.
		var flipside = axis.x > 0;
		return Vector2.Angle(Vector2.up, axis) * (flipside?-1:1);
	}

	internal void SetTarget(ISelectableObject target)
	{
		// A target that is not a Component gives null, and the Object-to-bool conversion then
		// deactivates the gizmo.
		this.target = (target as Component)?.transform;
		gameObject.SetActive(this.target);
	}
}
