/*
 * Supplies the property-panel entries for one BoardStage. The constructor builds the list once: a
 * text line showing the media type and index, a name field bound to the stage's Description, and a
 * duration field. Image stages also get a replace-image button. Edits are written straight into
 * the stage, and the replace button is handed back to the owning BuildBoardEditor.
 */
using PeldaRel.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;

namespace PeldaRel.BuildBoard.SpecialUI
{
    class BoardStageProperties : IPropertiesProvider
    {
        BoardStage stage;
        Property_Float duration_property;
        BuildBoardEditor editor;
        IProperty[] currentProperties = null;
        public BoardStageProperties(BuildBoardEditor buildBoardEditor, BoardStage stage)
        {
            this.editor = buildBoardEditor;
            this.stage = stage;
            var prop_list = new List<IProperty>();


            var isImage = stage.Media.Type == BoardGraphicType.Image;

            prop_list.Add(new Property_Text($"类型：{(isImage ? "图像" : "视频")} 序号：{stage.Index}"));
            // The getter and setter act on this.stage, so renaming in the panel changes the stage
            // at once.
            prop_list.Add(new Property_NameField(() => { return this.stage.Description; }, str => this.stage.Description = str));


            if (isImage)
            {
                prop_list.Add(new Property_Function("替换图片", callChangeStageAsImage));

                // The limits of 0.1 and 3600 seconds match the clamp in onDurationValueChanged.
                this.duration_property = new Property_Float("持续时长（秒）", 0.1f, 3600, 1, stage.Duration);
                this.duration_property.onValueChagned.AddListener(onDurationValueChanged);
                prop_list.Add(duration_property);
            }
            else
            {
                this.duration_property = new Property_Float("持续时长（秒）", 0.1f, 3600, 1, stage.Duration);
                this.duration_property.onValueChagned.AddListener(onDurationValueChanged);
                prop_list.Add(this.duration_property);
            }

            this.currentProperties = prop_list.ToArray();
            return;
        }

        public string PropertyPanelName => "白板属性-" + stage?.Description;

        public IProperty[] Properties => currentProperties;

        private void onDurationValueChanged(float duration)
        {
            // Clamped again before it is stored, so 5000 is saved as 3600 and 0 as 0.1.
            duration = Mathf.Clamp(duration, 0.1f, 3600);
            this.stage.Duration = duration;
        }

        private void callChangeStageAsImage()
        {
            // The editor checks that the media is an image and opens the image file browser.
            editor.ChangeImageFileFor(stage);
        }

        public object TargetObject => stage;

        public void OnActivePropertiesPanel()
        {
        }

        public void OnDeactivedPropertiesPanel()
        {
        }
    }
}
