/*
 * Defines the row and button widgets used by the text-to-speech pages. Each is a UGUILayout that
 * records its settings in fields and builds its visual block lazily in checkMe, by loading a block
 * under the parent's RectTransform through UIMgr. Values changed before the block exists are kept
 * in fields and replayed when it is built; after that, setters push them straight to the block.
 * HistoryListItem turns its block's add and delete buttons into callbacks that carry its TTSData,
 * which TTSHistory wires up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evravel.TTS.Data.Role;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// Row for one history record; the data field is inherited from ListItem as an object, so each
    /// use casts it.
    /// </summary>
    public class HistoryListItem : ListItem
    {
        HistoryListItemBlock block;
        public Action<TTSData> addFun;
        public Action<TTSData> delectFun;

        ColorProfile colors = TTSPage.colors;

        public HistoryListItem(string name, TTSHistoryData data)
        {
            this.name = name;
            this.data = data;
        }
        public HistoryListItem(string name, TTSData data)
        {
            this.name = name;
            this.data = data;
        }

        /// <summary>
        /// Waits one frame, then builds the block only once, since Element is set at the end and
        /// later runs skip the branch.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                // The block is filled from TTSData fields, so data must hold a TTSData by the time
                // the element is built.
                TTSData d = data as TTSData;
                block = UIMgr.Load<HistoryListItemBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                // Wrapped text area 270 by 60 using font size 13.
                block.text.SetSize(270,60);
                block.text.SetMultiline(true);
                block.text.SetFontSetting(13, colors["文本图标"],FontStyle.Normal, null, 1.4f);
                block.SetContent(d.setting.text);
                block.SetRoleName(d.role.RoleName);
                block.SetRoleUrl(d.role.RoleIconUrl);
                block.textBtn.SetBgColor(colors["按钮背景色"], colors["按钮背景色hover"],colors["灰色按钮颜色down"]);
                block.textBtn.SetText("添加");
                block.textBtn.onClick.AddListener(OnAdd);
                block.iconBtn.SetBgColor(colors["按钮背景色"], colors["按钮背景色hover"]);
                block.iconBtn.SetSprite("TTS_Delete");
                block.iconBtn.onClick.AddListener(OnDelect);
                Element = block;
            }
        }

        /// <summary>
        /// Hands the row's record to the list owner; in TTSHistory this reaches addItemFun.
        /// </summary>
        void OnAdd() {
            if (addFun != null) {
                addFun(data as TTSData);
            }
        }
        /// <summary>
        /// Passes the record to TTSHistory.DeleteItem once RefreshList has wired it.
        /// </summary>
        void OnDelect()
        {
            if (delectFun != null)
            {
                delectFun(data as TTSData);
            }
        }

        /// <summary>
        /// Each SetData overload stores the new record and redraws the block only if it is already
        /// built; otherwise checkMe reads the stored record later. The Unity object test is false
        /// for both null and destroyed blocks.
        /// </summary>
        public void SetData(HistoryListItemData data) {
            this.data = data;
            if (block) {
                block.SetRoleIcon(data.RoleIcon);
                block.SetContent(data.ContentText);
                block.SetRoleName(data.RoleName);
                block.SetRoleUrl(data.RoleUrl);
            }
        }

        public void SetData(TTSData data)
        {
            this.data = data;
            if (block)
            {
                block.SetContent(data.setting.text);
                block.SetRoleName(data.role.RoleName);
                block.SetRoleUrl(data.role.RoleIconUrl);
            }
        }
        public void SetData(TTSHistoryData data)
        {
            this.data = data;
            if (block)
            {
                block.SetContent(data.SpeechText);
                block.SetRoleName(data.RoleName);
                block.SetRoleUrl(data.RoleIcon);
            }
        }
    }

    /// <summary>
    /// Button showing a sprite on a coloured background; clicks reach the callback only while it is
    /// activated.
    /// </summary>
    public class IconButton : UGUILayout { 
        string sprite;
        Color bgColor;
        Color bgOverColor;
        Color fgColor;
        Action<IconButton> callback;
        Action down;
        Action up;
        protected bool isActivate;
        /// <summary>
        /// Click-callback form; the down/up form below stores two actions instead.
        /// </summary>
        public IconButton(string name, string sprite, Color bgColor, Color bgOverColor, Color fgColor, Action<IconButton> callback) {
            this.name = name;
            this.sprite = sprite;
            this.bgColor = bgColor;
            this.bgOverColor = bgOverColor;
            this.fgColor = fgColor;
            this.callback = callback;
        }
        public IconButton(string name, string sprite, Color bgColor, Color bgOverColor, Color fgColor, Action down, Action up)
        {
            this.name = name;
            this.sprite = sprite;
            this.bgColor = bgColor;
            this.bgOverColor = bgOverColor;
            this.fgColor = fgColor;
            this.down = down;
            this.up = up;
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                IconButtonBlock block = UIMgr.Load<IconButtonBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                Element = block;
                block.SetSprite(sprite);
                block.SetBgColor(bgColor);
                block.SetFgColor(fgColor);
                // Replays an activation state that may have been set before the block existed.
                IsActivate = isActivate;
                block.onClick.AddListener(onClick);
            }
        }

        void onClick() {
            if (isActivate) {
                callback(this);
            }
        }

        /// <summary>
        /// Write-only: stores the flag and mirrors it onto the block once there is one.
        /// </summary>
        public bool IsActivate
        {
            set
            {
                isActivate = value;
                if (Element != null)
                    (Element as IconButtonBlock).IsActivate = value;
            }
        }
    }

    public class IconTextButton:UGUILayout
    {
        string text;
        string sprite;
        /// <summary>
        /// Index 0 is the normal background and index 1 is used for both other background states,
        /// so at least two entries are needed.
        /// </summary>
        Color[] color;
        Action<IconTextButton> callback;
        UGUILayoutOption[] customOptions;
        protected bool isActivate;
        public IconTextButton(string text,Vector2 size, Color[] color, Action<IconTextButton> callback) {
            this.text = text;
            this.callback = callback;
            this.color = color;
            // The size option is kept and applied only after the block is created in checkMe.
            AddGUI(
                UGUILayoutOptions.Size((int)size.x,(int)size.y, UGUILayoutOption.Align.MiddleTop)
                );
        }
        private void AddGUI(params UGUILayoutOption[] opts)
        {
            this.customOptions = opts;
        }

        protected override IEnumerator checkMe()
        {
            // Waits for the end of the frame, not just the next frame, before building.
            yield return new WaitForEndOfFrame();
            if (Element == null)
            {
                IconTextButtonBlock block = UIMgr.Load<IconTextButtonBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block);
                block.SetText(text, Color.white);
                block.SetBgColor(color[0], color[1], color[1]);
                block.onClick.AddListener(onClick);
                Element = block;
                // Assigned after Element so the block receives a state set earlier through
                // IsActivate.
                block.IsActivate = isActivate;

                if (customOptions != null)
                {
                    foreach (var opt in customOptions)
                    {
                        opt.Apply(this);
                    }
                }
            }
        }

        public bool IsActivate
        {
            set
            {
                isActivate = value;
                if (Element != null)
                    (Element as IconTextButtonBlock).IsActivate = value;
            }
        }

        /// <summary>
        /// Unlike IconButton, this ignores the activation flag and calls back whenever a callback
        /// is set.
        /// </summary>
        void onClick() {
            if (callback!=null)
            {
                callback(this);
            }
        }
    }
}
