/*
 * Editor handle for one point on a role's navigation path. It mirrors a RoleNaviPathKey's position
 * and rotation and changes its highlight with selection and hover. The user can drag it across
 * static geometry or the ground plane, or drag a child rotate handle to turn it. Each Update
 * re-reads the key while the agent is selected and the button is held, applies pending material
 * changes once, and advances the press, threshold and release drag sequence. During a drag, every
 * frame writes the transform back into the key and reseeks the last signed role.
 */
using UnityEngine;
using PeldaRel;
using PathEditorStatic = PeldaRel.PathEditor.GenericPathEditorModule;

public class w2sRoleNavPointAgent : ExposeToEditor
{
	/// <summary>
	/// Most recently selected agent. Only this agent may start a drag, and its rotate handle's
	/// highlight counts as a hit in AnyItemHited.
	/// </summary>
	private static w2sRoleNavPointAgent lastActiveAgent;

	public static w2sRoleNavPointAgent PointerHited { get; internal set; }
	/// <summary>
	/// The object cast makes this a plain reference check, so an assigned but destroyed agent still
	/// counts as hit.
	/// </summary>
	public static bool AnyItemHited => (object)PointerHited != null || lastAgentRotateOn();

	private static bool lastAgentRotateOn()
	{
		var handle = lastActiveAgent?.rotateHandle;
		return handle != null && handle.LightOn();
	}

	/// <summary>
	/// Ray test used by the vision raycast system for this agent.
	/// </summary>
	[AddComponentMenu("__hide__/角色线路指示器 碰撞体")]
	class MyCollider : VisionRaycastComponent<w2sRoleNavPointAgent>
	{
		public BoxCollider collider;

		/// <summary>
		/// Reports a hit only when the box collider exists and is active in the hierarchy; the ray
		/// has unlimited length.
		/// </summary>
		public override bool IntersectRay(Ray ray, out RaycastHit hitinfo)
		{
			hitinfo = default;
			return collider &&
				collider.gameObject.activeInHierarchy &&
				collider.Raycast(ray, out hitinfo, float.PositiveInfinity);
		}
	}

	/// <summary>
	/// Uses Unity's object-to-bool conversion: true only when PointerHited is set and not
	/// destroyed.
	/// </summary>
	internal static bool isDragingHandling => PointerHited;

	private Renderer[] renderers;
	private bool isMaterialDirty;
	private Vector3 history_begin_position;
	private Quaternion history_begin_rotation;

	public string type => nameof(w2sRoleNavPointAgent);
	public bool isDirty => true;
	public RoleNaviPathKey Reference { get; private set; }
	public RoleNavDrawer Parent { get; internal set; }
	/// <summary>
	/// The interface cast makes this a reference comparison against the editor's active selection;
	/// a null editor or selection yields false.
	/// </summary>
	private bool isSelected => PeldaRelEditor.Editor?.Selection?.activeObject == (ICompositionComponentAccessor)this;
	private bool isPointerStay => PointerHited == this;

	private void Awake()
	{
        renderers = GetComponentsInChildren<MeshRenderer>();
        // The collider wrapper is added at runtime and pointed at this object's BoxCollider.
        // Selected is created if absent before this agent subscribes to it.
        var myc = gameObject.AddComponent<MyCollider>();
		myc.collider = GetComponent<BoxCollider>();
		if (Selected == null) Selected = new();
		Selected.AddListener(this.agentWasSelected);
	}

	private void Update()
	{
		// While selected, holding the left button snaps the transform back to the key and redraws
		// the role grey every frame.
		if (isSelected) tryUpdateReferenceKey();
		if (isMaterialDirty) UpdateMaterials();

		TestDragMove();
	}

	/// <summary>
	/// Selected takes priority over hovered, and hovered over idle. Selected also records this
	/// agent as last active and shows the rotate handle, while idle hides it.
	/// </summary>
	private void UpdateMaterials()
	{
		if (isSelected)
		{
			lastActiveAgent = this;
			rotateHandle?.gameObject.SetActive(true);
			SetMaterial(PathEditorStatic.prefabMatActived);
		}
		else if (isPointerStay)
		{
			SetMaterial(PathEditorStatic.prefabMatHovered);
		}
		else
		{
			rotateHandle?.gameObject.SetActive(false);
			SetMaterial(PathEditorStatic.prefabMat);
		}

		isMaterialDirty = false;
	}

	/// <summary>
	/// A press starts tracking, movement beyond 3.5 pixels from the press point switches to live
	/// dragging, and release ends it. For example, moving 2 pixels and releasing never moves the
	/// point.
	/// </summary>
	private void TestDragMove()
	{
		if (isDraging)
		{
			if (isAlreadyDraging) OnDraging();
			else
			{
				var offset = Vector2.Distance(UserInputUtility.MousePosition, pointerdownPos);
				if (offset > 3.5f) isAlreadyDraging = true;
			}

			if (UserInputUtility.GetUp(0))
			{
				onEndDragMove();
			}
		}
		else if (canBeginDragMove())
		{
			onBeginDragMove();
		}
	}

	private bool canBeginDragMove()
	{
		// Needs a fresh left press on the last active agent while the pointer is over its body or
		// its rotate handle.
		if (UserInputUtility.GetDown(0) && this == lastActiveAgent)
		{
			if (isPointerStay || rotateHandle && rotateHandle.IsPointerHovered()) return true;
		}

		return false;
	}
    
    private Vector2 pointerdownPos;
    private w2sRoleNavPointAgentSelfRotate rotateHandle;
    private bool dragRotate = false;

	private void onBeginDragMove()
	{
		EvravelDebug.TipsError("Draging..begin.");

		if (rotateHandle)
		{
			// Rotation mode applies only when the handle is under the pointer and the body is not;
			// if both are, the drag moves the point.
			dragRotate = rotateHandle.IsPointerHovered() && !isPointerStay;
		}
		else
		{
			dragRotate = false;
		}

		pointerdownPos = UserInputUtility.MousePosition;
		isAlreadyDraging = false;
		isDraging = true;

		// The highlight marks which part is being dragged: the lit handle for rotation, the active
		// body material for a move.
		if (dragRotate)
		{
			if (rotateHandle) rotateHandle.SetColorActive();
			SetMaterial(PathEditorStatic.prefabMat);
		}
		else
		{
			if (rotateHandle) rotateHandle.SetColorDeActive();
			SetMaterial(PathEditorStatic.prefabMatActived);
		}
	}

	private bool isDraging;
	private bool isAlreadyDraging;



	private void onEndDragMove()
	{
		isDraging = false;
		isAlreadyDraging = false;
		EvravelDebug.TipsError("End..");
		// The next Update reapplies the selection or hover material that the drag overrode.
		SetMatDirty();
	}

	private void OnDraging()
	{
		if (dragRotate) dragRotateObj();
		else dragMove();

		onDragAfter();
	}

	private void dragRotateObj()
	{
		var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
		if (VisionRaycastHelper.HittestStaticObjects(ray, out RaycastHit map))
		{
			// A hit on static objects takes precedence; otherwise the ground plane is used, and
			// with neither hit the rotation stays unchanged.
			transform.LookAt(map.point);
		}
		else if (CharacterDeployHelper.Ground.Raycast(ray, out float enter))
		{
			transform.LookAt(ray.GetPoint(enter));
		}

		// LookAt can tilt toward the hit point, so zeroing x and z keeps only the yaw.
		var euler = transform.eulerAngles;
		euler.z = 0;
		euler.x = 0;
		transform.eulerAngles = euler;
	}

	private void dragMove()
	{
		var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
		if (VisionRaycastHelper.HittestStaticObjects(ray, out RaycastHit map))
		{
			// Raised 0.05 units above the hit so the marker sits just over the surface.
			transform.position = map.point + Vector3.up * 0.05f;
		}
		else
		{
			// Falls back to the ground plane; if that also misses, the position stays where it
			// was.
			if (CharacterDeployHelper.Ground.Raycast(ray, out float enter))
			{
				transform.position = ray.GetPoint(enter) + Vector3.up * 0.05f;
			}
		}
	}

	private void onDragAfter()
	{
		// Reseeks the last signed role at the current player time, then copies the new transform
		// into the key.
		PathEditorStatic.LastSignedRole?.Seek(Player.Time.time);

		Reference.position = transform.position;
		Reference.rotation = transform.rotation;
	}


	private void tryUpdateReferenceKey()
	{
		if (UserInputUtility.Get(0))
		{
			Refresh();
			PathEditorStatic.RoleRenderer.DrawGrey();
		}
	}

	internal void SetRotateHandle(w2sRoleNavPointAgentSelfRotate item)
	{
		// 重新锁定转向组
		rotateHandle = item;
		// The handle starts hidden; UpdateMaterials shows it only while this agent is selected.
		rotateHandle.gameObject.SetActive(false);
	}

	public int GetIndexOfAgent()
	{
		// Names are indices written by SetIndex, minus one here. For example, the name "3" gives
		// 2, and a non-numeric name makes int.Parse throw.
		return int.Parse(name) - 1;
	}

	public override void DoDelete()
	{
		MarkAsDeleted();
	}

	internal void SetKey(RoleNaviPathKey key)
	{
		// Binding a key immediately moves the transform onto it; a null key leaves the transform
		// untouched.
		this.Reference = key;
		Refresh();
	}

	internal void Refresh()
	{
		if (Reference != null)
		{
			transform.position = Reference.position;
			transform.rotation = Reference.rotation;
		}
	}

	public bool visible { get; set; } = true;

	internal void SetIndex(int index)
	{
		this.name = index.ToString();
	}

	internal void MarkAsEdit()
	{
		PathEditorStatic.MarkAsSelected(this);

		Player.Seek(Player.Time.time);
		EvravelDebug.TipsError("tips MARK");
	}

	private void agentWasSelected(ExposeToEditor arg0)
	{
		MarkAsEdit();
	}

	internal void MarkAsDeleted()
	{
		// Deletion is delegated to Parent, so Parent must be assigned before this runs.
		Parent.Delete(this);
	}

	internal void SetMaterial(Material mat)
	{
		foreach (var item in renderers) item.material = mat;
	}

	internal void SetMatDirty()
	{
		isMaterialDirty = true;
	}

	internal void onDeselected()
	{
		EvravelDebug.Tips("Navi agent was de-selected.");
	}
}
