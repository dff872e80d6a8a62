/*
 * Holds the text, icon names and method name for one home page project button. One frame after
 * checkMe starts, it loads the button UI into the parent, sizes it to the parent and passes these
 * values to it.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.UIAlias;

namespace PeldaRel.UI.Home
{
    /// <summary>
    /// 主页面上的新建空白项目、继续编辑和打开项目等按钮
    /// </summary>
    class LoadHomepageProjectButton : UGUILayout
    {
        /// <summary>
        /// 按钮名
        /// </summary>
        string buttonName;

        /// <summary>
        /// 按钮功能
        /// </summary>
        string buttonFunction;

        /// <summary>
        /// 按钮描述
        /// </summary>
        string buttonDescription;

        /// <summary>
        /// 图标1
        /// </summary>
        string iconName1;

        /// <summary>
        /// 图标2
        /// </summary>
        string iconName2;

        /// <summary>
        /// 函数名
        /// </summary>
        string methodName;

        public LoadHomepageProjectButton(string buttonName, string buttonFunction, string buttonDescription, string iconName1, string iconName2,
            string methodName)
        {
            this.buttonName = buttonName;
            this.buttonFunction = buttonFunction;
            this.buttonDescription = buttonDescription;
            this.iconName1 = iconName1;
            this.iconName2 = iconName2;
            this.methodName = methodName;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            HomepageProjectButton homepageProjectButton = UIMgr.Load<HomepageProjectButton>(Parent.Rect);
            homepageProjectButton.name = buttonName;

            homepageProjectButton.SelfAdaption(Parent.Rect);
            // iconName2 may be empty; Homepage passes an empty string for two of its three
            // buttons.
            homepageProjectButton.LoadAsset(buttonFunction, buttonDescription, iconName1, iconName2, methodName);

            // Marking it as an auto layout element lets the parent's horizontal layout, editBar on
            // the home page, place it beside its siblings.
            UGUILayoutOptions.MarkAsAutoLayoutElement(homepageProjectButton.Rect);

            Element = homepageProjectButton;
        }
    }
}
