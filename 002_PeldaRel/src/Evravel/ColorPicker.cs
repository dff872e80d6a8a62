/*
 * A Unity color picker panel that keeps one color in step across a hue slider, an alpha slider, a
 * draggable saturation/value handle, a hex input field and a preview graphic. Start wires the
 * control events, registers the instance in the static Picker and hides the panel, and SetOn later
 * shows it with a given color. Slider and handle changes go through UpdateColorByHSV into m_Color,
 * and OnColorUpdate then rewrites the text and the preview. Typed hex is filtered by
 * ValidateHexString and parsed at end of edit by SubmitHexColorString, which calls SetColor.
 * SubmitColor instead stores a color and sets a dirty flag that Update applies on the next frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;

namespace Evravel
{
    public class ColorPicker : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Set to this instance in Start and cleared in OnDestroy, so the instance that started
        /// last wins.
        /// </summary>
        internal static ColorPicker Picker
        {
            get;
            private set;
        }
        public byte[] SnapData
        {
            get;
            private set;
        }

        [SerializeField] private Graphic svImage;
        [SerializeField] private Slider hue;
        [SerializeField] private Slider alpha;
        [SerializeField] private InputField HexInputField;
        [SerializeField] private ColorPickerDragHandle Handle;
        [SerializeField] private Graphic ColorDisplay;
        [SerializeField] private Button TakeAnSnap;
        [SerializeField] private Button CloseButton;
        [SerializeField] private UserDetectable PickerBody;
        /// <summary>
        /// Full extents of the handle's anchored position; dividing by them maps handle x to
        /// saturation and handle y to value.
        /// </summary>
        public float Xmax;
        public float Ymax;
        private Vector2 ColorPointerPosition;
        /// <summary>
        /// Wires every control to its handler and registers this instance, then moves the panel to
        /// its default spot and hides it until SetOn is called.
        /// </summary>
        void Start()
        {
            hue.onValueChanged.AddListener(OnHUEChanged);
            alpha.onValueChanged.AddListener(OnAlphaValueChanged);
            HexInputField.onValueChanged.AddListener(ValidateHexString);
            HexInputField.onEndEdit.AddListener(SubmitHexColorString);
            Handle.PointerPositionChanged.AddListener(OnPointerPositionChanged);
            TakeAnSnap.onClick.AddListener(StartTakingAnSnap);
            CloseButton.onClick.AddListener(SetOff);
            ColorPicker.Picker = this;
            ResetPosition();
            SetOff();
        }

        /// <summary>
        /// Child 0 is treated as the panel's RectTransform; this places it at anchored position
        /// (800, 600).
        /// </summary>
        private void ResetPosition()
        {
            (transform.GetChild(0) as RectTransform).anchoredPosition = new Vector2(800, 600);
        }

        private bool m_lock_event;
        private bool m_ignore_inputValidate;

        private void Update()
        {
            DirtyCheckColor();
        }

        void OnDestroy()
        {
            ColorPicker.Picker = null;
        }

        /// <summary>
        /// Returns the text as displayed, which after a control change carries the alpha suffix,
        /// e.g. "#FF8000     50%".
        /// </summary>
        internal string GetColorString()
        {
            return HexInputField.text;
        }

        /// <summary>
        /// Produces "#RRGGBB", leaving out alpha.
        /// </summary>
        public static string GetColorHexString(Color color)
        {
            return $"#{ColorPicker.GetRGBHexString(color)}";
        }

        internal void ApplyTargetPosition(Vector2 screenposition)
        {
            (transform.GetChild(0) as RectTransform).anchoredPosition = screenposition;
        }

        /// <summary>
        /// Converts the target to screen space with the camera of its parent Canvas and then
        /// subtracts the offsets, so the defaults (20, -60) put the panel 20 left of and 60 above
        /// the target.
        /// </summary>
        internal void ApplyTargetPosition(Transform target, int offsetx = 20, int offsety = -60)
        {
            Vector2 tarposition = UnityEngine.RectTransformUtility.WorldToScreenPoint(target.GetComponentInParent<Canvas>().worldCamera, target.position);
            ApplyTargetPosition(tarposition - new Vector2(offsetx, offsety));
        }
        bool m_isColorDataDirty;
        /// <summary>
        /// Runs SetColor at most once per frame, and only after SubmitColor has stored a new
        /// m_Color.
        /// </summary>
        private void DirtyCheckColor()
        {
            if (!m_isColorDataDirty)
            {
                return;
            }
            m_isColorDataDirty = false;
            SetColor(m_Color);
        }

        /// <summary>
        /// Reads the color from the controls. With Xmax 200 and the handle at (100, Ymax),
        /// saturation is 0.5 and value is 1. Alpha stays 1 unless useAlpha copies the alpha slider.
        /// </summary>
        public Color GetColor(bool useAlpha = false)
        {
            var _HUE = hue.value;
            Vector2 pos = Handle.Rect.anchoredPosition;
            var _SATURATION = pos.x / Xmax;
            var _BRIGHTNESS = pos.y / Ymax;
            Color color = Color.HSVToRGB(_HUE, _SATURATION, _BRIGHTNESS);
            if (useAlpha)
            {
                color.a = alpha.value;
            }
            return color;
        }
        /// <summary>
        /// 设置颜色
        ///这个方法应该保证能够将颜色直接展示到UI上
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            // Pushes the color into the controls in HSV form, with the handle position as the
            // inverse of GetColor's mapping.
            Color.RGBToHSV(color, out float h, out float s, out float v);
            hue.value = h;
            Vector2 pointer = new Vector2(s * Xmax, v * Ymax);
            Handle.SetAnchorPosition(pointer);
            alpha.value = color.a;
            // Assigned last because setting the sliders above raises their onValueChanged
            // handlers, which rebuild m_Color from the controls.
            m_Color = color;
        }

        private void OnAlphaValueChanged(float arg0)
        {
            UpdateColorByHSV();
        }

        private void OnPointerPositionChanged(Vector2 arg0)
        {
            UpdateColorByHSV();
        }

        private void UpdateColorByHexString()
        {
            SubmitHexColorString(HexInputField.text);
        }
        private void StartTakingAnSnap()
        {
            EvravelDebug.LogError("从屏幕中获取像素");
        }

        private void UpdateColorPointerDetail(int x, int y)
        {
            print($"{x} , {y}");
        }

        /// <summary>
        /// Takes a System.Drawing color, whose hue is in degrees and whose saturation and
        /// brightness are HSL values, and queues it for Update.
        /// </summary>
        private void SubmitColor(System.Drawing.Color col)
        {
            print($"{col.R},{col.G},{col.B}");
            var _hue = col.GetHue() / 360f;
            var _saturation = col.GetSaturation();
            var _brightness= col.GetBrightness();
            // GetSaturation and GetBrightness are HSL values; convert them to HSV for Unity.
            var _value = _brightness + _saturation * Mathf.Min(_brightness, 1f - _brightness);
            // Worked case: lightness 0.5 and HSL saturation 1 give value 1 and HSV saturation 2 ×
            // (1 − 0.5) = 1. A value of 0 is black, so saturation is set to 0 there instead of
            // being divided.
            var _hsvSaturation = _value <= 0f ? 0f : 2f * (1f - _brightness / _value);
            m_Color = Color.HSVToRGB(_hue, _hsvSaturation, _value);
            m_isColorDataDirty = true;
        }

        /// <summary>
        /// Shared path for slider and handle changes: rebuilds m_Color, including alpha, from the
        /// controls, then refreshes the text and the preview.
        /// </summary>
        private void UpdateColorByHSV()
        {
            var _HUE = hue.value;
            Vector2 pos = Handle.Rect.anchoredPosition;
            var _SATURATION = pos.x / Xmax;
            var _BRIGHTNESS = pos.y / Ymax;
            m_Color = Color.HSVToRGB(_HUE, _SATURATION, _BRIGHTNESS);
            m_Color.a = alpha.value;

            OnColorUpdate();
        }

        /// <summary>
        /// Parses the hex text into RGB, keeps the current alpha slider value and shows the result
        /// through SetColor.
        /// </summary>
        private void SubmitHexColorString(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                OnsubmitEmptyHexColorString();
                return;
            }
            string titlestring = hex;
            {
                // A single character such as "a" becomes "aaaaaa", while a lone "#" is handled as
                // empty.
                if (hex.Length == 1)
                {//for we didnt handle length=1,its a static color
                    if (hex == "#")
                    {
                        OnsubmitEmptyHexColorString();
                        return;
                    }
                    hex = hex + hex + hex;
                    titlestring = hex + hex;
                }
                else
                {
                    // Dropping the '#' and keeping six characters also discards the alpha suffix,
                    // so "#FF8000     50%" parses as FF8000.
                    if (titlestring.StartsWith("#"))
                    {
                        titlestring = titlestring.Substring(1, titlestring.Length - 1);
                    }
                    if (titlestring.Length > 6)
                    {
                        titlestring = titlestring.Substring(0, 6);
                    }
                    // Short input is padded: five or four digits get trailing zeros, three digits
                    // double each one, and two digits become red with zero green and blue.
                    switch (titlestring.Length)
                    {
                        case 6:
                            break;
                        case 5:
                            titlestring += "0";
                            break;
                        case 4:
                            titlestring += "00";
                            break;
                        case 3:
                            // Trace for "abc": inserting at 2 gives "abcc", at 1 "abbcc", and at 0
                            // "aabbcc"; working from the right keeps the earlier indexes valid.
                            titlestring = titlestring.Insert(2, titlestring[2].ToString());
                            titlestring = titlestring.Insert(1, titlestring[1].ToString());
                            titlestring = titlestring.Insert(0, titlestring[0].ToString());
                            break;
                        case 2://aa
                            titlestring += "0000";
                            break;
                        case 1://a
                            titlestring = titlestring + titlestring + titlestring;
                            titlestring += titlestring;
                            break;
                        default:
                            throw new Exception("unable handle text " + HexInputField.text);
                    }
                }
            }
            // Each pair is a base-16 byte scaled to 0–1, e.g. "80" gives 128 / 255 ≈ 0.502.
            string r = titlestring.Substring(0, 2);
            string g = titlestring.Substring(2, 2);
            string b = titlestring.Substring(4, 2);
            float R = Convert.ToInt32(r, 16) / 255.0f;
            float G = Convert.ToInt32(g, 16) / 255.0f;
            float B = Convert.ToInt32(b, 16) / 255.0f;
            var color = new Color(R, G, B);
            color.a = alpha.value;

            SetColor(color);
        }

        /// <summary>
        /// The flag stops ValidateHexString from rewriting this formatted text. Alpha is cut to a
        /// whole percent, so 0.456 shows 45%. The preview drops alpha and is shown opaque.
        /// </summary>
        private void OnColorUpdate()
        {
            m_ignore_inputValidate = true;
            HexInputField.text = $"#{GetRGBHexString(m_Color)}     {(int)(alpha.value * 100)}%";
            ColorDisplay.color = new UnityEngine.Color(m_Color.r, m_Color.g, m_Color.b);
            m_ignore_inputValidate = false;
        }

        private static string GetRGBHexString(Color color)
        {
            string r = GetRGBHexString(color.r);
            string g = GetRGBHexString(color.g);
            string b = GetRGBHexString(color.b);
            return r + g + b;
        }
        /// <summary>
        /// Scales 0–1 to a byte by truncation, so 0.5 gives 127 ("7F"). Values 0 to 15 are
        /// zero-padded to two digits, so 12 gives "0C".
        /// </summary>
        private static string GetRGBHexString(float value)
        {
            int byteValue = (int)(value * 255);
            if (byteValue <= 15)
            {
                return "0" + byteValue.ToString("X");
            }
            return byteValue.ToString("X");
        }
        private void OnsubmitEmptyHexColorString()
        {
            print("empty");
        }
        /// <summary>
        /// Matches any character that is not a hexadecimal digit.
        /// </summary>
        public const string pattern = "[^0123456789abcdefABCDEF]";

        /// <summary>
        /// Keeps only the text before the first space, upper-cases it, strips non-hex characters
        /// including '#', re-adds one '#' and keeps at most seven characters, so "ab-12zz" becomes
        /// "#AB12".
        /// </summary>
        private void ValidateHexString(string input)
        {
            if (m_ignore_inputValidate)
            {
                return;
            }
            input = input.Split(' ')[0];
            input = input.ToUpper();
            string title = "#" + Regex.Replace(input, pattern, string.Empty);
            if (title.Length > 7)
            {
                title = title.Substring(0, 7);
            }
            HexInputField.text = title;
            HexInputField.MoveTextEnd(false);
        }

        private void OnHUEChanged(float hueValue)
        {
            // Passes the hue to the square's rendering material through its _Hue property.
            svImage.materialForRendering.SetFloat("_Hue", hueValue);
            UpdatePointerColor();
            UpdateColorByHSV();
        }

        private void UpdatePointerColor()
        {
            // Gives the handle the opposite hue at full saturation and value, e.g. hue 0.8 gives
            // (0.8 + 0.5) % 1 = 0.3.
            Handle.Graphic.color = Color.HSVToRGB((hue.value + 0.5f) % 1, 1, 1);
        }

        /// <summary>
        /// Shows the panel above its siblings with the given color, first moving it back to the
        /// default spot if it sits too near a screen edge.
        /// </summary>
        public void SetOn(Color color)
        {
            if (NeedsToResetPosition())
            {
                ResetPosition();
            }
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            SetColor(color);
        }

        /// <summary>
        /// Returns true when the anchored position is under 200 from the left or right edge, under
        /// 380 from the bottom, or under 400 from the top.
        /// </summary>
        private bool NeedsToResetPosition()
        {
            var pos = (transform.GetChild(0) as RectTransform).anchoredPosition;
            if (pos.x < 200)//为了对话框完全显示出来 这里使用200来避免显示不全
            {
                return true;
            }
            if (pos.y < 380)
            {
                return true;
            }
            if (pos.x > Screen.width - 200)
            {
                return true;
            }
            if (pos.y > Screen.height - 400)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the panel when a click reaches this object while the pointer is not over
        /// PickerBody.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!PickerBody.MouseOn)
            {
                SetOff();
            }
        }

        private void SetOff()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The current color including alpha; written by SetColor, UpdateColorByHSV and
        /// SubmitColor.
        /// </summary>
        Color m_Color;
    }
}
