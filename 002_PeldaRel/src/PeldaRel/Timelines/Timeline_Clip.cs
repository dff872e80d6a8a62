/*
 * Base Unity UI behaviour for timeline clip graphics. It tints a main Graphic by whether the clip
 * is interactable and tracks hover and press flags. It also forwards pointer and drag events to
 * the ContentEditor singleton's gui, so dragging a clip drives the editor.
 * InteractableGraphicColor holds the two tints, and GraphicStateBase holds the pointer flags that
 * FixedUpdate checks after they change.
 */
using System;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.Timelines
{
	[Serializable]
	public struct InteractableGraphicColor
	{
		public Color Normal;
		public Color Disabled;

		public static InteractableGraphicColor GetDefault()
		{
			return new()
			{
				Normal = new Color(0, 0.4809f, 0.98f),
				Disabled = Color.grey
			};
		}
	}

	public class Timeline_Clip : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
		IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		protected InteractableGraphicColor colors = InteractableGraphicColor.GetDefault();

		[SerializeField]
		[Tooltip("用于颜色变灰功能")]
		Graphic mainGraphic;

		bool m_Interactable = true;

		public bool Interactable
		{
			get => m_Interactable;
			// Setting the value, even to the current one, runs the enable or disable hook and then
			// recolors the graphic.
			set
			{
				m_Interactable = value;
				InteractableStatusChanged();
			}
		}

		protected void SetColor(Color val)
		{
			// Only the normal tint changes; a non-interactable clip keeps showing Disabled until
			// it is made interactable again.
			colors.Normal = val;
			onInterableChangedResetMainGraphicColor();
		}

		void onInterableChangedResetMainGraphicColor()
		{
			// Falls back to a Graphic on the same GameObject; if there is none, colors are left
			// alone.
			if (!mainGraphic)
			{
				mainGraphic = GetComponent<Graphic>();
			}

			if (!mainGraphic)
			{
				return;
			}

			mainGraphic.color = Color.white;

			if (Interactable)
			{
				mainGraphic.color = colors.Normal;
			}
			else
			{
				mainGraphic.color = colors.Disabled;
			}
		}

		/// <summary>
		/// 交互性组件发生变化的时候
		/// </summary>
		protected virtual void InteractableStatusChanged()
		{
			if (m_Interactable)
				EnableInteractable();
			else
				DisableInteractable();
			onInterableChangedResetMainGraphicColor();
		}

		/// <summary>
		/// 设置当前组件拥有交互性的时候调用.
		/// </summary>
		protected virtual void EnableInteractable()
		{

		}

		/// <summary>
		/// 设置当前组件不允许交互的时候调用
		/// </summary>
		protected virtual void DisableInteractable()
		{

		}

		/// <summary>
		/// 点击事件
		/// </summary>
		protected virtual void onClick()
		{

		}

		/// <summary>
		/// Starts active, with no hover or press.
		/// </summary>
		GraphicStateBase m_MyState = new() { isActived = true };

		public GraphicStateBase State
		{
			get => m_MyState;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_MyState.isHovered = true;
			UpdateSelectableGraphic();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_MyState.isHovered = false;
			UpdateSelectableGraphic();
		}

		bool isGraphicStateChanged = true;

		void UpdateSelectableGraphic()
		{
			isGraphicStateChanged = true;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			// Runs onClick, then sends a pointer-down to the editor's gui before starting its drag
			// move.
			onClick();
			ContentEditor.Singleton.gui.OnPointerDown(eventData);
			ContentEditor.Singleton.gui.DragMove();
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			ContentEditor.Singleton.gui.OnDrag(eventData);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			// Pointer-up reaches the gui before the editor's drag end runs.
			ContentEditor.Singleton.gui.OnPointerUp(eventData);
			ContentEditor.Singleton.GuiDragEnd();
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Each pointer event sets a flag and marks the graphic state changed; FixedUpdate
			// evaluates the change later.
			m_MyState.isPressed = true;
			UpdateSelectableGraphic();

			ContentEditor.Singleton.gui.OnPointerDown(eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			m_MyState.isPressed = false;
			UpdateSelectableGraphic();

			ContentEditor.Singleton.gui.OnPointerUp(eventData);
		}

		void FixedUpdate()
		{
			if (isGraphicStateChanged)
			{
				// While isDraging is set, the change flag stays set, so evaluation waits until
				// dragging stops.
				if (State.isDraging)
					return;

				var lighted = shouldGraphicDisplay() && !AnyChildHasLighted();
				isGraphicStateChanged = false;
			}
		}

		/// <summary>
		/// 通过检查自身的子层级是否点亮， 来决定自己是否点亮.
		/// 做这个判断是为了确保点亮的干净，不会由于响应范围太大，导致上级被点亮
		/// </summary>
		/// <returns></returns>
		protected virtual bool AnyChildHasLighted()
		{
			return false;
		}

		/// <summary>
		/// 判断当前的状态是否允许亮度
		/// </summary>
		/// <returns></returns>
		bool shouldGraphicDisplay()
		{
			// Lit only while hovered and not pressed.
			return State.isHovered && !State.isPressed;
		}
	}

	public class GraphicStateBase
	{
		public bool isHovered;
		public bool isPressed;
		public bool isActived;

		public bool isDraging;
	}
}
