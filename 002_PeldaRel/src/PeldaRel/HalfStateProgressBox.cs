/*
 * A centred 400 x 200 layout whose CreateElements loads a HalfStateProgressBoxUI under the parent
 * rect and exposes it as Element and through Box, which is null until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
    public class HalfStateProgressBox : UGUILayout
    {
        public HalfStateProgressBoxUI Box;
        public HalfStateProgressBox() : base("", new[] { UGUILayoutOptions.Size(400, 200, UGUILayoutOption.Align.Middle) })
        {
        }

        protected override IEnumerator CreateElements()
        {
            var box = Box = UIMgr.Load<HalfStateProgressBoxUI>(Parent.Rect);
            box.name = "视频输出进度盒子";
            Element = box;

            yield return NOD();
        }
    }
}
