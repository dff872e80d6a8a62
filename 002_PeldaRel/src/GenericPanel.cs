/*
 * Builds a non-interactive background panel for the UGUILayout system. CreateElements creates a
 * blank GenericPanelUI, sets it as the layout's Element and applies layout options. Only then does
 * it call Init, which adds or fetches an Image and gives it the "rectangle_r6" sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
/**
 * General purpose Non interactive background panel with desired sprite
 */
public class GenericPanel : UGUILayout
{
	private GenericPanelUI m_Panel;
    protected override IEnumerator CreateElements()
    {
        m_Panel = CreateBlankInstance<GenericPanelUI>();
		Element = m_Panel;
		UpdateGUIOptions();
		m_Panel.Init();
		yield break;
    }
}

internal class GenericPanelUI : PeldaRel.UI.TopMostPopup
{
	private Image m_mainGraphic;
	public override void Init()
	{
		base.Init();
		m_mainGraphic = EvravelHelper.RawComponent<Image>(gameObject);
		m_mainGraphic.sprite = PeldaRel.ResMgr.Load<Sprite>("rectangle_r6");
	}
}
