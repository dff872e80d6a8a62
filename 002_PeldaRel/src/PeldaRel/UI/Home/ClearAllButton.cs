/*
 * Layout wrapper that loads the clear-all button UI once and links it back to this object. This
 * object carries the clear callback and answers whether the recent project list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Home
{
    /// <summary>
    /// 清除所有按钮
    /// </summary>
    class ClearAllButton : UGUILayout
    {
        RecentProjectPage parent;

        ClearAllButtonUI clearAllUI;
        internal bool IsNoRecentProject
        {
            get
            {
                if (parent == null)
                {
                    // Looked up once and cached. The grandparent must be a RecentProjectPage, or
                    // parent stays null and the next line throws.
                    parent = Parent.Parent as RecentProjectPage;
                }
                return parent.ScrollView.IsNoRecentProject;
            }
        }

        internal Action OnClearAll { get; set; }

        public ClearAllButton(string name, params UGUILayoutOption[] options) : base(name, options)
        {

        }

        protected override IEnumerator checkMe()
        {
            yield return null;

            // 如果还没有生成该UI则加载UI
            if (Element == null)
            {
                Element = clearAllUI = UIMgr.Load<ClearAllButtonUI>(Parent.Rect);
                clearAllUI.clearAll = this;

                UpdateGUIOptions();
            }
        }
    }
}
