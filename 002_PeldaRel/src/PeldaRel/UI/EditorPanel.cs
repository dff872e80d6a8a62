/*
 * Represents the main editor area as a layout node. It paints a background from the colour
 * profile, creates its UI component in CreateElements, and lets callers dim the panel through that
 * component's mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;
using QualaDex.Serializable;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{

	public class EditorPanel : UGUILayout
	{
		protected EditorPanelUI uiComp;
		private CanvasGroup canvasGroup;
		UGUILayoutOption control;


		public EditorPanel(string name, UGUILayoutOption layoutControl) : base(name, layoutControl)
		{
			control = layoutControl;
			ColorProfile color = AM3D.program.App.Setting.Get<ColorProfile>();
			this.AddCustomOptions(UGUILayoutOptions.Background(color["主窗体背景色1"], "main_view_background"));
		}
		/// <summary>
		/// Reapplies the stored layout option to this panel; it does nothing when none was
		/// supplied.
		/// </summary>
		public void onKeyLayoutPropertyChanged()
		{
			if (control != null)
				control.Apply(this);
		}
		protected override IEnumerator CreateElements()
		{
			yield return null;
			// Element and uiComp are set to the same component, and dataObject links it back to
			// this panel. SetPanelInteraction relies on uiComp, so this step must have run first.
			Element = uiComp = CreateBlankInstance<EditorPanelUI>();
			uiComp.dataObject = this;
			canvasGroup = Element.gameObject.AddComponent<CanvasGroup>();
			UpdateGUIOptions();
		}
		internal void SetPanelInteraction(bool value)
        {
			uiComp.SetMaskActive(value);
		}
	}
}
