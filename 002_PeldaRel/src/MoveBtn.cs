/*
 * Works as a draggable picker handle. While pressed or selected, Update maps the mouse into
 * centralRect's local space and stores both the angle around its centre and the position clamped
 * to the Size box. It then places pointRect on a circle of radius distance for Circle, or at the
 * clamped position for Rect and Square. H, S and V give the angle and position as 0..1 values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Essential;

public class MoveBtn : Interactable {
	//设置参数类型--是7个周还是整个方形的图表
	[SerializeField]
	PointType type;

	//中心光谱UI下面
	[SerializeField]
	RectTransform centralRect;

	//中心光谱UI
	[SerializeField]
	RectTransform pointRect;

	//外环光谱
	[SerializeField]
	RectTransform rect;

	//用于描边的参数-里头
	[SerializeField]
	float distance = 126;

	float m_angle; // 0 ~ 360 角度
	public float Angle { get => m_angle; set => m_angle = value; }

	Vector2 m_position = Vector2.zero; // 相对于表盘中心的坐标
	public Vector2 Position { get => m_position; set => m_position = value; }

	float m_radian; // 弧度
	public float H {
		get { return m_angle / 360; }
		// Setting H also updates the radian, so Circle placement follows it: H 0.25 gives 90° and
		// a point at (0, distance).
		set { m_angle = value * 360; m_radian = Mathf.PI * m_angle / 180; }
	}
	/// <summary>
	/// V maps x from -width/2..width/2 to 0..1, and S does the same with y; a width of 200 and x of
	/// 50 give V 0.75.
	/// </summary>
	public float V { get { return (m_position.x + Size.x / 2) / Size.x; } set { m_position = new Vector2(value * Size.x - Size.x / 2, m_position.y); } }
	public float S { get { return (m_position.y + Size.y / 2) / Size.y; } set { m_position = new Vector2(m_position.x, value * Size.y - Size.y / 2); } }

	Vector2 m_size;
	/// <summary>
	/// Recomputed on every read: the rect's size for Rect and Square, and a distance-by-distance
	/// box for anything else.
	/// </summary>
	public Vector2 Size {
		get {
			switch (type) {
				case PointType.Rect:
				case PointType.Square:
					m_size.x = rect.rect.width;
					m_size.y = rect.rect.height;
					break;
				case PointType.Circle:
				default:
					m_size.x = m_size.y = distance;
					break;
			}
			return m_size;
		}
	}

	protected override void Start() {
		onGraphicStateChanged.AddListener(DrawState);
	}

	protected virtual void DrawState(GraphicState state) {
		switch (state) {
			case GraphicState.None:
				break;
			case GraphicState.Disabled:
				break;
			case GraphicState.Hover:
				break;
			case GraphicState.Select:
				break;
			case GraphicState.Press:
				break;
		}
	}

	protected virtual void Update() {

		switch (type) {
			case PointType.Rect:
				m_size.x = rect.rect.width;
				m_size.y = rect.rect.height;
				break;
			case PointType.Circle:
			default:
				m_size.x = m_size.y = distance;
				break;
		}

		if (GraphicState == GraphicState.Press || GraphicState == GraphicState.Select) {
			if (Input.mousePresent && centralRect !=null && pointRect!=null) {
				Vector2 mouse = Input.mousePosition;
				Vector2 local;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(
					this.centralRect, mouse, null, out local);

				//弧度处理
				m_radian = Mathf.Atan2(local.y, local.x);
				// Wraps Atan2's -180..180 into 0..360, so -90° becomes 270°.
				m_angle = Mathf.Repeat(m_radian * Mathf.Rad2Deg, 360);

				//限制在宽高的大小中
				float x = local.x < -Size.x / 2 ? -Size.x/2 : local.x > Size.x / 2 ? Size.x / 2 : local.x;
				float y = local.y < -Size.y / 2 ? -Size.y / 2 : local.y > Size.y / 2 ? Size.y / 2 : local.y;
				m_position = new Vector2(x, y);
			}
		}

		switch (type) {
			case PointType.Circle:
				// Circle uses only the angle, so the handle stays on the ring however far away the
				// mouse is.
				Vector2 point = new Vector2(Mathf.Cos(m_radian), Mathf.Sin(m_radian)) * distance;
				pointRect.anchoredPosition = point;
				break;
			case PointType.Rect:
			case PointType.Square:
				pointRect.anchoredPosition = m_position;
				break;
		}
	}
}
