/*
 * Creates the system info popup lazily. One frame after the check starts, if no element exists
 * yet, it turns on the global grey backdrop, loads SystemInfoUI under the parent's rect and marks
 * it as a global popup panel.
 */
using QualaDex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.ServiceUI;

using PeldaRel.Common;

namespace PeldaRel.UI
{
    

    public class EvravelSysInfo : UGUILayout
    {
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                GlobalCanvas.SetGreyBackgroundActive(true);
                Element = UIMgr.Load<SystemInfoUI>(Parent.Rect);
                Element.gameObject.AddComponent<GlobalPopupPanel>();
            }
        }
    }
    
}
