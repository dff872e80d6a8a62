/*
 * Title element: after the base check, if no element exists yet, it loads a TextLabel under the
 * parent, gives it the stored label text and keeps it in self.
 */
using System.Collections;
using TMPro;
using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel;
using PeldaRel.UI.EvravelEditor.Export;

/// <summary>
/// 标题
/// </summary>
public class Tltie : UGUIElement
{
    private string label;
    public TextLabel self;
    public Tltie(string label)
    {
        this.label = label;
    }
    protected override IEnumerator checkMe()
    {
        yield return base.checkMe();

        if (Element == null)
        {
            TextLabel element = UIMgr.Load<TextLabel>(Parent.Rect);
            element.SetArgs(label);
            self = element;
        }
    }
}
