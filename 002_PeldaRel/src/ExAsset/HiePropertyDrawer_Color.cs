/*
 * Edits a color property through three controls: a swatch button that opens the shared color
 * picker, a hex text field and an alpha field in percent. While picking, Update compares the
 * picker's color with the property each frame and copies any change into the property and the
 * fields. Polling stops on the first frame the picker is inactive. Typed hex is filtered to
 * digits, padded to six digits by GetColorByHexString, and applied through SetColor, which keeps
 * the current alpha. allowCallback stays false until SetProperty has drawn the initial values, so
 * that first draw does not write back.
 */
using System;
using System.Text.RegularExpressions;
using Evravel;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_Color : CalraRio.PropertyDrawer<HieProperty_Color>
    {
        /// <summary>
        /// Color reads and writes reference.Value directly, so every assignment to Color goes
        /// straight into the property.
        /// </summary>
        public Color Color { get => reference.Value; set => reference.Value = value; }
        
        [SerializeField] private HiePropertyDrawer_NumberField alpha;
        [SerializeField] private Button pickColor;
        [SerializeField] private Graphic pickerOutlineObj;
        [SerializeField] private InputField hexString;

        bool m_isPicking = false;
        /// <summary>
        /// This flag is set while code itself writes hexString.text, so that the change event does
        /// not refilter text the picker produced.
        /// </summary>
        bool m_ignore_inputValidate = false;
        private bool allowCallback;
        /// <summary>
        /// The pattern matches any character that is not a hex digit; the matches are removed. This
        /// also strips a typed '#', which is added back afterwards.
        /// </summary>
        private string pattern = "[^0123456789abcdefABCDEF]";
        // Start is called before the first frame update
        private void Start()
        {
            pickColor.onClick.AddListener(PickColorForThis);
            hexString.onValueChanged.AddListener(ValidateHexString);
            hexString.onEndEdit.AddListener(SubmitHexColorString);
            alpha.OnValueChanged.AddListener(AlphaValueChanged);
            
            // The null check runs after the listeners are added, so the listeners are already
            // attached when the exception is thrown.
            if (reference == null) 
                throw new Exception("this reference color property is null can not draw into property window");
        }

        private void AlphaValueChanged(float alphaPercent)
        {
            Color c = Color;
            // The alpha field works in percent: 50 becomes an alpha of 0.5.
            c.a = alphaPercent / 100.0f;
            Color = c;
        }

        private void Update()
        {
            if (m_isPicking)
            {
                if (Evravel.ColorPicker.Picker.gameObject.activeInHierarchy)
                {
                    Color temp = Evravel.ColorPicker.Picker.GetColor();
                    // The property is written only when the picker's color differs, not on every
                    // frame while the picker is open.
                    if (Color != temp)
                        UpdateColorFromColorPicker(temp);
                }
                else
                {
                    m_isPicking = false;
                    // Assigning the current Color back to reference.Value runs the property setter
                    // once more after picking ends.
                    OnCloseColorPicker();
                }
            }
        }

        void UpdateColorFromColorPicker(Color color)
        {
            Color = color;
            SetColor(Color);
            m_ignore_inputValidate = true;
            hexString.text = Evravel.ColorPicker.Picker.GetColorString();
            alpha.Value = Color.a * 100f;
            m_ignore_inputValidate = false;
        }

        void OnCloseColorPicker()
        {
            reference.Value = Color;
        }

        private void PickColorForThis()
        {
            m_isPicking = true;
            Evravel.ColorPicker.Picker.SetOn(Color);
            Vector2 pos = RectTransformUtility.WorldToScreenPoint(GetComponentInParent<Canvas>().worldCamera,
                pickColor.transform.position);
            // Subtracting (20, -60) places the picker 20 px left of and 60 px above the swatch's
            // screen point.
            Evravel.ColorPicker.Picker.ApplyTargetPosition(pos - new Vector2(20,-60f));
        }

        private void ValidateHexString(string text)
        {
            if (m_ignore_inputValidate)
                return;
            // Worked example: "#12g45678" becomes "#12G45678" after upper-casing, then "1245678"
            // after filtering, then "#1245678" with the hash added back, and finally "#124567"
            // after truncating to 7 characters.
            text = text.ToUpper();

            //filter unexcept string
            string filterResult = $"#{Regex.Replace(text, pattern, string.Empty)}";
            if (filterResult.Length > 7)
                filterResult = filterResult.Substring(0, 7);

            hexString.text = filterResult;
            hexString.MoveTextEnd(false);
            var dic = GetColorByHexString(filterResult);
            SetColor(dic);
        }

        Color GetColorByHexString(string hex)
        {
            string temp = hex;
            // A lone "#" yields white. Any other single character, such as "A", is repeated to
            // "AAAAAA".
            if (hex.Length == 1)
            {
                if (hex == "#") return Color.white;
                hex = hex + hex + hex;
                temp = hex + hex;
            }
            else
            {
                //remove #
                if (temp.StartsWith("#"))
                    temp = temp.Substring(1, temp.Length - 1);
                //remove alpha
                
                if (temp.Length>6)
                    temp = temp.Substring(0, 6);
                
                // Worked examples of the padding: five digits "12345" become "123450", four digits
                // "1234" become "123400", and two digits "FF" become "FF0000". Three digits "ABC"
                // double each digit, working from the right: "ABCC", then "ABBCC", then "AABBCC".
                // A single digit "7" becomes "777777". Only an empty digit string reaches the
                // default case.
                switch (temp.Length)
                {
                    case 6: break; //FFFFFF
                    case 5:
                        // #FFFFF
                        temp += "0";
                        break;
                    case 4:
                        // #FFFF
                        temp += "00";
                        break;
                    case 3:
                        // #FFF
                        temp = temp.Insert(2, temp[2].ToString());
                        temp = temp.Insert(1, temp[1].ToString());
                        temp = temp.Insert(0, temp[0].ToString());
                        break;//FFFFFF
                    case 2:
                        // #FF
                        temp += "0000";
                        break;
                    case 1:
                        // # 
                        temp = temp + temp + temp;
                        temp += temp;
                        break;
                    default:throw new Exception("unable handle text " + hexString.text);
                }
            }
            
            string rHex = temp.Substring(0, 2);
            string gHex = temp.Substring(2, 2);
            string bHex = temp.Substring(4, 2);

            // Each channel is divided by 255. For example, "80" parses to 128, which gives about
            // 0.502.
            float r = (Convert.ToInt32(rHex, 16) / 255.0f);
            float g = (Convert.ToInt32(gHex, 16) / 255.0f);
            float b = (Convert.ToInt32(bHex, 16) / 255.0f);
            
            // The new Color has alpha 1, but SetColor replaces that alpha with the property's
            // current alpha before storing the color.
            Color c = new Color(r, g, b);
            return c;
        }

        private void SubmitHexColorString(string text)
        {
            // An empty submission is treated as white.
            if (string.IsNullOrEmpty(text))
                text = "#FFFFFF";
            var result = GetColorByHexString(text);
            SetColor(result);
        }

        void SetColor(Color baseColor, bool updateValue = true)
        {
            pickColor.targetGraphic.color = baseColor; 
            Color.RGBToHSV(baseColor, out float h, out float s, out float v);
            // Near-white colors, with saturation below 0.1 and value above 0.9, show the outline
            // object. For example, (0.95, 0.95, 0.95) has s = 0 and v = 0.95.
            bool black_or_white = s < 0.1 && v > 0.9;
            pickerOutlineObj.gameObject.SetActive(black_or_white);

            if (updateValue && allowCallback)
            {
                reference.Value = new Color(baseColor.r, baseColor.g, baseColor.b, Color.a);
            }
        }

        /// <summary>
        /// Refresh redraws the controls from the property without writing a value back.
        /// </summary>
        public override void Refresh()
        {
            UpdateDetails(false);
        }

        public override void SetProperty(HieProperty_Color property)
        {
            reference = property;
            FieldText.text = reference.FieldName;
            UpdateDetails();
            // allowCallback is enabled only after UpdateDetails, so the first draw leaves the
            // property untouched.
            allowCallback = true;
        }

        void UpdateDetails(bool updateValue = true)
        {
            SetColor(Color,updateValue);
            hexString.text = Evravel.ColorPicker.GetColorHexString(Color);
            alpha.Value = Color.a *100;
        }
    }
}
