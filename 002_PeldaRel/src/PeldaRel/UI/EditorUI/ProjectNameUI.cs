/*
 * Shows the project's save name as a title-bar field that becomes editable on a double click and
 * writes the edited name back when editing ends. While not editing it copies the save name from
 * the editor every frame. It also widens itself to fit the text whenever the text changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/TitleBar/ProjectName")]
    class ProjectNameUI : Interactable
    {
        [SerializeField] RectTransform rectTransform;
        [SerializeField] UnityEngine.UI.InputField projectName;
        [SerializeField] Image backgroundBox;

        float lastClickTime;
        float doubleClickTimeLimit = 0.2f;

        protected override void Start()
        {
            projectName.onValueChanged.AddListener(UpdateInputFieldRT);
            projectName.onEndEdit.AddListener(EditProjectName);
        }

        void Update()
        {
            if (isHovered && Input.GetMouseButtonDown(0))
            {
                if (IsDoubleClick())
                {
                    projectName.interactable = true;
                    projectName.Select();
                    projectName.ActivateInputField();
                    backgroundBox.enabled = true;
                }
            }
            else
            {
                // Runs on every frame without a hovered left press; while editing, the field is
                // interactable, so the user's typing is not overwritten.
                if (!projectName.interactable)
                {
                    if (PeldaRelEditor.isEditorReady)
                    {
                        projectName.text = PeldaRelEditor.Editor.SaveAndLoad?.GetSaveName();
                        UpdateInputFieldRT(projectName.text);
                    }
                }
            }
        }

        bool IsDoubleClick()
        {
            //和上次点击的时间间隔
            float timeInterval = Time.time - lastClickTime;
            //记录此次点击时间
            lastClickTime = Time.time;
            // Clicks at 1.00 s and 1.15 s give 0.15, under the 0.2 limit, so this returns true;
            // the time is stored on every call, so a third quick click also counts.
            if (timeInterval < doubleClickTimeLimit)
            {
                return true;
            }
            return false;
        }

        void UpdateInputFieldRT(string name)
        {
            VisionHelper.MesureString(projectName.textComponent, projectName.text, out float width, out float height);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 10);
        }

        void EditProjectName(string name)
        {
            PeldaRelEditor.Editor.SaveAndLoad.SetSaveName(name);
            backgroundBox.enabled = false;
            projectName.interactable = false;
        }
    }
}
