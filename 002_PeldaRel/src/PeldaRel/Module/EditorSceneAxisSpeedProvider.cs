/*
 * Holds the editor scene's camera control speed level and shows the matching tips UI. Update runs
 * per call: with Ctrl held over the vision layer, plus, minus or the mouse wheel step Current and
 * the speed tips are shown. Otherwise it only shows tips for the mouse button or wheel in use.
 * Each change to Current starts a 0.3 second pause before the next step is accepted.
 */
using UnityEngine;
using UnityEngine.Events;
using PeldaRel.UI;

namespace PeldaRel.Module
{
	internal class EditorSceneAxisSpeedProvider
	{
		public const float FixedSpeed = 1;

		public ControlSpeed m_Current;
		public ControlSpeed Current
		{
			set
			{
				if (m_Current != value)
				{
					m_Current = value;
					// Any real change pushes allow_going 0.3 s ahead, so holding a key or spinning
					// the wheel steps one level at a time.
					sleep();
				}
			}
			get
			{
				return m_Current;
			}
		}

		public float Auto = 1;

		private float[] speed_asser = new float[]
		{
			0.1f,0.2f,0.5f,0.75f,1,2,5,15,50,200,400,1000
		};

		private float allow_going = 0;


		public bool isAuto => Current == ControlSpeed.Auto;

		private ViewControllerTipsUI tips;

		/// <summary>
		/// Fixed and Auto both give 1, and the named levels map to entries 0 to 9 of speed_asser,
		/// e.g. Slow gives 0.5.
		/// </summary>
		public float Speed
		{
			get
			{
				switch (Current)
				{
					case ControlSpeed.Fixed:
						return FixedSpeed;
					case ControlSpeed.Auto:
						return FixedSpeed;
					case ControlSpeed.VerySlow:
						return speed_asser[0];
					case ControlSpeed.MiddleSlow:
						return speed_asser[1];
					case ControlSpeed.Slow:
						return speed_asser[2];
					case ControlSpeed.CloseToNormal:
						return speed_asser[3];
					case ControlSpeed.Normal:
						return speed_asser[4];
					case ControlSpeed.AboveNormal:
						return speed_asser[5];
					case ControlSpeed.MiddleFast:
						return speed_asser[6];
					case ControlSpeed.Fast:
						return speed_asser[7];
					case ControlSpeed.VeryFast:
						return speed_asser[8];
					case ControlSpeed.ExtremelyFast:
						return speed_asser[9];
					default:
						return FixedSpeed;
				}
			}
		}

		public bool Update()
		{
			if (!PeldaRelEditor.isEditorReady) return false;

			EnsureInstanceUI();

			bool isvisionLayer = VisionMaskGraphic3D.pointerStay;

			if (UserInputUtility.Ctrl && isvisionLayer)
			{
				if (allow_going <= Time.time)
				{
					SettingUpSpeeds();
				}

				tips.SetSpeed(Current, Speed);
				tips.ShowTips(InputAxisType.Setting);
				// True only in speed-setting mode; every other path returns false.
				return true;
			}
			else
			{
				tips.SetControlEnableTips(isvisionLayer);

				if (!isvisionLayer)
				{
					return false;
				}

				if (UserInputUtility.Get(0))
				{
					tips.ShowTips(InputAxisType.MouseLeft);
				}
				else if (UserInputUtility.Get(1))
				{
					tips.ShowTips(InputAxisType.MouseRight);
				}
				else if (UserInputUtility.GetMouseWheel() != 0)
				{
					tips.ShowTips(InputAxisType.MouseWheel);
				}

				return false;
			}
		}

		private void SettingUpSpeeds()
		{
			if (UserInputUtility.GetDown(KeyCode.Plus) || UserInputUtility.GetDown(KeyCode.Equals) || UserInputUtility.GetDown(KeyCode.KeypadPlus)) Current++;
			else if (UserInputUtility.GetDown(KeyCode.Minus) || UserInputUtility.GetDown(KeyCode.KeypadMinus)) Current--;
			else
			{
				float wheel = UserInputUtility.GetMouseWheel();

				// Wheel deltas up to 0.01 in either direction are ignored.
				const float wheelthread = 0.01f;
				if (Mathf.Abs(wheel) > wheelthread)
				{
					if (wheel > 0) Current++;
					else Current--;
				}
			}

			// Clamped to the Fixed..ExtremelyFast range; the clamp goes through the setter, so it
			// also restarts the pause when it changes the value.
			if (Current < ControlSpeed.Fixed)
			{
				Current = ControlSpeed.Fixed;
				return;
			}

			if (Current > ControlSpeed.ExtremelyFast)
			{
				Current = ControlSpeed.ExtremelyFast;
			}
		}

		private void EnsureInstanceUI()
		{
			if (tips == null)
			{
				RectTransform canvas = PeldaRelEditor.Editor.UI.MainView.Rect;
				tips = UIMgr.Load<ViewControllerTipsUI>(canvas);
				tips.RunAlign();
			}
		}

		private void sleep()
		{
			this.allow_going = Time.time + 0.3f;
		}

	}
}
