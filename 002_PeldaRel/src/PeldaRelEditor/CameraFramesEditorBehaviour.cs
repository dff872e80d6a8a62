/*
 * Provides the camera frame panel. On Start it registers itself with CameraFramesEditor, which
 * later drives its visibility and renders previews into RT. Field of view and angle can each come
 * from a slider or a text field. Both routes end in one setter that clamps the value and writes it
 * back into both controls. Pointer enter and exit keep PointerStay current.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PeldaRel;

namespace PeldaRel
{
    public class CameraFramesEditorBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// 渲染图
        /// </summary>
        [SerializeField]
        RawImage previewImage;

        [SerializeField]
        GameObject no_previewImage;

        /// <summary>
        /// fov文本
        /// </summary>
        [SerializeField]
        InputField fovInput;

        /// <summary>
        /// angle文本
        /// </summary>
        [SerializeField]
        InputField angleInput;

        /// <summary>
        /// fov滑动条
        /// </summary>
        [SerializeField]
        Slider fovSlider;

        /// <summary>
        /// angle滑动条
        /// </summary>
        [SerializeField]
        Slider angleSlider;

        /// <summary>
        /// 重置
        /// </summary>
        [SerializeField]
        Button restore;

        [SerializeField]
        private RectTransform container;

        public RenderTexture RT { get; private set; }

        private bool pointerStay = false;
        public bool PointerStay { get => pointerStay; }

        private void Start()
        {
            //对应静态管理器
            CameraFramesEditor.SingltInstance.SetGUIRoot(this);
            SetButtonsVisible();
        }

        public void UpdateTexture(CameraFrame detail)
        {
            // The preview is rendered into RT first. Then it is shown, and the no-preview
            // placeholder is hidden.
            CameraFramesEditor.SingltInstance.UpdateTemproryTex(RT, detail);
            previewImage.texture = RT;
            no_previewImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// The slider and text entry points for each value end in the same setter, so either input
        /// is clamped and mirrored into the other control.
        /// </summary>
        private void SetAngleVal(float sliderAngle)
            => set_angle(sliderAngle);

        private void SetFovVal(float sliderFov)
            => set_fov(sliderFov);

        private void SetAngleTex(string angleText)
        {
            // Text that float.TryParse rejects under the current culture is ignored, and the
            // controls keep their values.
            if (float.TryParse(angleText, out float val))
                set_angle(val);
        }

        private void SetFovTex(string fovText)
        {
            if (float.TryParse(fovText, out float val))
                set_fov(val);
        }

        private void set_angle(float angle)
        {
            // Example: 135 is clamped to 90, the slider moves only if its value differs, and the
            // text shows 90.0.
            angle = Mathf.Clamp(angle, -90, 90);
            if (angleSlider.value != angle) angleSlider.value = angle;
            angleInput.text = angle.ToString("0.0");
        }

        private void set_fov(float fov)
        {
            // Holds field of view between 20 and 120. For example, 150 becomes 120 and shows as
            // 120.0.
            fov = Mathf.Clamp(fov, 20, 120f);
            if (fovSlider.value != fov) fovSlider.value = fov;
            fovInput.text = fov.ToString("0.0");
        }

        public void SetButtonsVisible(bool value = false)
        {
            EvravelDebug.LogWarning("设置按钮状态未响应");
        }

        internal void TraceActiveModule()
        {
            container.gameObject.SetActive(true);
        }

        internal void ClearUI()
        {
            // Hiding the container is the counterpart of TraceActiveModule; Rev_Off and Rev_On on
            // the editor call them.
            container.gameObject.SetActive(false);
        }

        private void changeToRoaming()
        {
            CameraFramesEditor.SingltInstance.ChangeToRoaming();
        }

        private void changeToFlash()
        {
            CameraFramesEditor.SingltInstance.ChangeToFlash();
        }

        private void applyData()
        {
            CameraFramesEditor.SingltInstance.ApplyCurrentCameraData();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerStay = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerStay = false;
        }
    }
}
