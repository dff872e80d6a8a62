/*
 * Turns saved font style data into TextMesh Pro materials and back. A style holds a shader name,
 * optional keywords and blocks of ShaderProperty entries. Each entry names a shader field, a
 * ShaderPropertyType and a ShaderValue, which holds a color, a float or string, or a texture
 * record. material() builds a fresh Material through UpdateProperty. ApplyTo rewrites an existing
 * material through ShaderProperty.WriteTo, and ReadFrom captures a material's current values back
 * into an entry. ShaderValue has a single-string text form, parsed by its string constructor,
 * which LitJson uses once Touch has registered it and which ReSeed uses to build texture records.
 */
using LitJson;
using Sirenix.Utilities;
using System;
using System.Linq;
using UnityEngine;
using PeldaRel.FontMats;
using static PeldaRelEditor;
namespace PeldaRel
{
    /// <summary>
    /// Extension methods that push a whole FontStyleData, or single properties, into Unity
    /// materials and TMP text.
    /// </summary>
    public static class FontStyleDataHelper
    {
        /// <summary>
        /// Applies one entry on the material() path. Float needs Value to hold a float, or the
        /// unboxing in ShaderValue's float conversion throws. Color gives clear black for non-color
        /// values, Keyword can only enable, and Unknow is ignored. Unlike WriteTo, the texture case
        /// sets no offset, tiling or UV speed, and it resolves ids through FontCenter rather than
        /// MediaCenter.
        /// </summary>
        public static void UpdateProperty(this Material mat, ShaderProperty property)
        {
            switch (property.Type)
            {
                case ShaderPropertyType.Unknow:
                    break;
                case ShaderPropertyType.Float:
                    mat.SetFloat(property.FieldName, (float)property.Value);
                    break;
                case ShaderPropertyType.Texture:
                    // A texture set keeps its id in its texture record; a plain id is the value's text.
                    var texture = PeldaRelEditor.Editor.FontCenter.GetTexture(property.Value.GetTextureInfo()?.TexID ?? (string)property.Value);
                    mat.SetTexture(property.FieldName, texture);
                    break;
                case ShaderPropertyType.Color:
                    mat.SetColor(property.FieldName, (Color)property.Value);
                    break;
                case ShaderPropertyType.Keyword:
                    mat.EnableKeyword(property.FieldName);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Applies the block's fields in list order, so a later field with the same FieldName
        /// overwrites an earlier one.
        /// </summary>
        public static void UpdateProperty(this Material mat, ShaderPropertyBlock block)
        {
            foreach (var item in block.Fields)
            {
                mat.UpdateProperty(item);
            }
        }

        /// <summary>
        /// Builds a new Material on every call, so each caller gets its own object. Optional
        /// keywords are enabled before the blocks run, and a Keyword entry in a block can only add
        /// to them.
        /// </summary>
        public static Material material(this FontStyleData data)
        {
            var mat = new Material(Shader.Find(data.Shader));
            foreach (var feat in data.Optional)
            {
                mat.EnableKeyword(feat);
            }
            foreach (var block in data.Properties)
            {
                mat.UpdateProperty(block);
            }
            return mat;
        }
        /// <summary>
        /// 其实应用FontAsset的Material才是重点啊....
        /// </summary>
        public static void ApplyTo(this FontStyleData data, Material material)
        {
            // Rewrites the given material in place. A material named like Unity's shared default
            // UI material is not touched, only logged, because changing it would affect every UI
            // graphic that uses that default.
            if (material.name == "Default UI Material")
            {
                EvravelDebug.LogError("样式数据应用到了错误的材质对象上，请检查代码");
                return;
            }

            // Name and shader come from the style before any keyword or value is written.
            material.name = data.Name;
            material.shader = Shader.Find(data.Shader);

            // 功能属性启用(去除无法被编辑器存储的属性.)
            foreach (var optFalse in data.Optional)
            {
                material.DisableKeyword(optFalse);
            }
            // Assigning shaderKeywords replaces the material's whole enabled-keyword list with
            // GetFeatures, so any keyword not in that list ends up off. WriteTo skips Keyword
            // entries, so on this path this list is the only source of enabled keywords.
            var skds = data.GetFeatures();
            material.shaderKeywords = skds;
            // Every field in every block is written in order through WriteTo, which also sets
            // texture offset, tiling and UV speed.
            foreach (var property in data.Properties)
            {
                foreach (var item in property.Fields)
                {
                    item.WriteTo(material);
                }
            }

        }
        /// <summary>
        /// Writes into the font asset's own material object, not a copy, so any text drawing with
        /// that shared material changes too.
        /// </summary>
        public static void ApplyTo(this FontStyleData data, TMPro.TMP_FontAsset font)
        {
            var material = font.material;
            EvravelDebug.TipsError($"apply new text style data.");

            data.ApplyTo(material);
        }

        /// <summary>
        /// Each call creates another Material instance for the text's shared material, and the
        /// previous one is not destroyed here.
        /// </summary>
        public static void UsePreset(this TMPro.TMP_Text txt, FontStyleData data)
        {
            var material = data.material();
            txt.fontSharedMaterial = material;
        }
    }
    public class UnityFontStyleDataEvent : UnityEngine.Events.UnityEvent<FontStyleData>
    {

    }
    [Obsolete("暂时使用旧版的内容替代")]
    public class FontStyleSection
    {
        public string Name;
        public string PropertyName;
        public string Value;

        /// <summary>
        /// Both conversions, int here and float below, parse Value and return 0 when the section is
        /// null or the text does not parse. For example, "12" gives 12 and "abc" gives 0.
        /// </summary>
        public static implicit operator int(FontStyleSection sec)
        {
            if (int.TryParse(sec?.Value, out var result))
            {
                return result;
            }
            return 0;
        }
        public static implicit operator float(FontStyleSection sec)
        {
            if (float.TryParse(sec?.Value, out var result))
            {
                return result;
            }
            return 0;
        }
    }
    internal class FontStyleDataRaw
    {
    }

    /// <summary>
    /// Type decides which ShaderValue slot readers and writers expect. Float needs a float, Color a
    /// color, and Texture a TexInfo record or, for UpdateProperty only, a plain id string. Keyword
    /// uses just FieldName.
    /// </summary>
    [Serializable]
    public class ShaderProperty
    {
        public string FieldName;
        public ShaderPropertyType Type;
        public ShaderValue Value;

        public ShaderProperty()
        {
        }

        /// <summary>
        /// Copies Type and a value rebuilt from Value's text form through the parsing constructor,
        /// so the two entries never share one ShaderValue. FieldName is left unchanged, and only
        /// what the text form carries survives the round trip.
        /// </summary>
        public void SetAs(ShaderProperty prop)
        {
            Type = prop.Type;
            var value = prop.Value.ToString();
            Value = new ShaderValue(value);
        }


        internal static ShaderProperty OdinUI(ShaderProperty input)
        {
            return input;
        }

        public ShaderProperty(string name, Color color)
        {
            FieldName = name;
            this.Type = ShaderPropertyType.Color;
            Value = color;
        }
        public ShaderProperty(string name, float value)
        {
            Value = value;
            FieldName = name;
            Type = ShaderPropertyType.Float;
        }
        /// <summary>
        /// 功能属性
        /// </summary>
        /// <param name="keyword"></param>
        public ShaderProperty(string keyword)
        {
            Value = FieldName = keyword;
            Type = ShaderPropertyType.Keyword;
        }
        /// <summary>
        /// Stores the id as a plain string with no TexInfo. WriteTo therefore skips this texture,
        /// because its TexInfo cast is null, while UpdateProperty uses the string as the id.
        /// </summary>
        public ShaderProperty(string name, string texid)
        {
            Value = texid;
            FieldName = name;
            Type = ShaderPropertyType.Texture;
        }
        /// <summary>
        /// The Texture conversion logs an error and returns null, so Value stays null here. Only
        /// the string-id overload stores an id.
        /// </summary>
        public ShaderProperty(string name, Texture value)
        {
            Value = value;
            FieldName = name;
            Type = ShaderPropertyType.Texture;
        }
        public override string ToString()
        {
            switch (Type)
            {
                case ShaderPropertyType.Float:
                case ShaderPropertyType.Texture:
                case ShaderPropertyType.Color:
                    return $"{FieldName} = {Value}";
                case ShaderPropertyType.Keyword:
                    return "Featture : " + FieldName;
                case ShaderPropertyType.Unknow:
                default:
                    return $"Unknow:{FieldName} = {Value}";
            }
        }

        /// <summary>
        /// Registers LitJson handlers so that ShaderValue is written as its single ToString text
        /// and read back through the string constructor. Only JsonMapper calls made after this has
        /// run use them, and each call creates and registers new delegates.
        /// </summary>
        public static void Touch()
        {
            StyleDataImporter = new ImporterFunc<string, ShaderValue>(Importer);
            StyleDataExporter = new ExporterFunc<ShaderValue>(Exporter);
            JsonMapper.RegisterImporter<string, ShaderValue>(StyleDataImporter);
            JsonMapper.RegisterExporter<ShaderValue>(StyleDataExporter);
        }
        private static ImporterFunc<string, ShaderValue> StyleDataImporter;
        private static ExporterFunc<ShaderValue> StyleDataExporter;


        // 这两节是保存样式配置文件专用的。对应 json：StyleDataImporter
        private static void Exporter(ShaderValue value, JsonWriter writer)
        {
            writer.Write(value.ToString());
        }
        private static ShaderValue Importer(string json)
        {
            // Text that parses as a float comes back as a float. A numeric texture id such as "42"
            // is therefore stored as 42 and prints back as "42".
            return new ShaderValue(json);
        }

        /// <summary>
        /// Counterpart of ReadFrom. Null materials, Unknow entries and Keyword entries are ignored,
        /// and a Color entry whose value is not a color writes clear black.
        /// </summary>
        public void WriteTo(Material mat)
        {
            if (mat == null) return;
            switch (Type)
            {
                case ShaderPropertyType.Unknow:
                case ShaderPropertyType.Keyword:
                    break;
                case ShaderPropertyType.Float:
                    mat.SetFloat(FieldName, (float)Value);
// Sample : _DissolveProgress 
                    break;
                case ShaderPropertyType.Texture:
// Sample : _DissolveBands
                    var textureSector = (TexInfo)Value;
                    // Only a Value holding a TexInfo passes this check. A plain-id value from the
                    // string constructor casts to null, and nothing is written for it.
                    if (textureSector != null)
                    {
                        var texId = textureSector.TexID;
                        // Stays null for an empty id, so SetTexture then clears the slot.
                        Texture tex = null;

                        // A non-empty id that does not read as Base64 is looked up; a Base64 id is
                        // the texture that ReadFrom captured, loaded from its bytes.
                        if (!string.IsNullOrEmpty(texId) && !texId.TryValidBase64String(out var bytes))
                        {
                            tex = Editor.MediaCenter.GetTextureByID(texId);
                        }
                        else if (!string.IsNullOrEmpty(texId))
                        {
                            // The Texture2D conversion decodes the Base64 PNG into a new texture
                            // on every write.
                            tex = (Texture2D)Value;
                        }

                        var speed = textureSector.Speed;
                        var offset = textureSector.Offset;
                        var tiling = textureSector.Tilling;
                     
                        // Offset and tiling are applied whether or not a texture was found.
                        mat.SetTextureOffset(FieldName, offset);
                        mat.SetTextureScale(FieldName, tiling);
                        mat.SetTexture(FieldName, tex);
                        // With an empty SpeedPrefix, no UV speed is written. Otherwise each speed
                        // component goes to a float field built from the prefix. For example,
                        // "_FaceUVSpeed" gives _FaceUVSpeedX = Speed.x and _FaceUVSpeedY =
                        // Speed.y.
                        if (string.IsNullOrEmpty(textureSector.SpeedPrefix)) break;
                        mat.SetFloat(textureSector.SpeedPrefix + "X", speed.x);
                        mat.SetFloat(textureSector.SpeedPrefix + "Y", speed.y);
                        break;
                    }

                    break;
                case ShaderPropertyType.Color:
                    mat.SetColor(FieldName, (Color) Value);
                    // Sample : _FactorColorRight
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Replaces Value with the material's current value for this entry's Type. Null materials,
        /// Unknow entries and Keyword entries leave it unchanged.
        /// </summary>
        public void ReadFrom(Material mat)
        {
            if (mat == null) return;
            switch (Type)
            {
                case ShaderPropertyType.Unknow:
                case ShaderPropertyType.Keyword:
                    break;
                case ShaderPropertyType.Float:
                    Value = mat.GetFloat(FieldName);
                    // Sample : _DissolveProgress
                    break;
                case ShaderPropertyType.Texture:

                    // The texture itself is stored: a readable texture is encoded as PNG, and its
                    // Base64 text becomes the id that WriteTo later decodes. A missing or
                    // unreadable texture is logged and leaves the id empty, so writing it back
                    // clears the slot.
                    var texture = mat.GetTexture(FieldName);
                    var texture_id = "";

                    string base64 = "";
                    if (texture == null)
                    {
                        Debug.LogWarning($"(警告)贴图:为空." + FieldName + " (这也许是正确的.)");
                    }
                    else if (texture.isReadable==false)
                    {
                        Debug.LogError($"(警告)贴图:{texture?.name}不可读." + FieldName);
                    }
                    else
                    {
                        base64 = Convert.ToBase64String((texture as Texture2D).EncodeToPNG());
                    }
                    texture_id = base64;

                    // Speed is read through the prefix of the record held before this call;
                    // without a record it is (0,0). That old record is then replaced.
                    var texInfo = (TexInfo)this.Value;
                    var speedL = 0f;
                    var speedT = 0f;
                    if (texInfo != null)
                    {
                        speedL = mat.GetFloat(texInfo.SpeedPrefix + "X");
                        speedT = mat.GetFloat(texInfo.SpeedPrefix + "Y");
                    }
                    var speed = new Vector2(speedL, speedT);
                    var offset = mat.GetTextureOffset(FieldName);
                    var tiling = mat.GetTextureScale(FieldName);
             

                    // ReSeed gets no prefix, so SpeedPrefix is derived from FieldName. "_FaceTex"
                    // gives "_FaceUVSpeed", while a name not ending in "Tex" gives an empty
                    // prefix, and WriteTo then skips speed. A different prefix used for the reads
                    // above is not carried over.
                    Value = ShaderPropertyTMPTextureSet.ReSeed(FieldName, texture_id, offset, tiling, speed);
                    // Sample : _DissolveBands
                    break;
                case ShaderPropertyType.Color:
                    Value = mat.GetColor(FieldName);
                    // Sample : _FactorColorRight
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Texture record behind a Texture entry. TexID is either a lookup id or Base64 PNG data.
        /// Offset and Tilling become the material's texture offset and scale, and Speed goes to
        /// SpeedPrefix plus "X" and "Y". The parsing constructor sets the prefix from text,
        /// possibly empty, so the default applies only to records built directly.
        /// </summary>
        [Serializable]
        /// <summary>
        /// 记录了编辑器组件状态
        /// </summary>
        public class TexInfo
        {
            public string TexID;
            public Vector2 Offset;
            public Vector2 Tilling;
            public Vector2 Speed;
            /// <summary>
            /// uv动画真正意义上的启用参数
            /// </summary>
            public string SpeedPrefix = "_FaceUVSpeed";
        }

        /// <summary>
        /// CSharp的备忘录模式,记录子属性冗余对象:UV动画,Gradiant画笔颜色,贴图属性(2024.7.8修改)
        /// </summary>
        [Serializable]
        public sealed class ShaderValue
        {
            /// <summary>
            /// The conversions and the string constructor each fill one slot: a color with isColor
            /// set, a TexInfo record, or objValue holding a float or string. ToString checks
            /// texInfo first, then the color, then objValue, and the string constructor parses its
            /// output back.
            /// </summary>
            private Color m_Color;
            private object objValue;
            private TexInfo texInfo;
            /// <summary>
            /// 是否是颜色枚举类型.
            /// </summary>
            private bool isColor = false;
            public override string ToString()
            {
                if (texInfo != null)
                {
                    // The id must not contain '|', since parsing splits on it; Base64 text never
                    // does.
                    return $"AA{texInfo.TexID}|{texInfo.Offset}|{texInfo.Tilling}|{texInfo.Speed}|{texInfo.SpeedPrefix}AA";
                }

                if (isColor == false)
                {
                    return objValue.ToString();
                }
                else
                {
                    return m_Color.ToString();
                }
            }

            public ShaderValue()
            {

            }

            /// <summary>
            /// 华丽丽的反序列化值类型
            /// </summary>
            /// <param name="value"></param>
            public ShaderValue(string value)
            {
                // The input is tried in order as color text, texture text, a float, and otherwise
                // the raw string. Color text needs four comma-separated components, which are
                // parsed in the invariant culture. For "RGBA(1, 0.5, 0, 1)" (18 chars), s is 4 and
                // the substring starts at 5 with length 18-2-4 = 12, giving "1, 0.5, 0, 1".
                if (value.StartsWith("RGB")
                 && value.EndsWith(")"))
                {
                    var s = value.IndexOf('(');
                    var trim = value.Substring(s + 1, value.Length - 2 - s);
                    var split = trim.Split(',');
                    var x = float.Parse(split[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    var y = float.Parse(split[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    var z = float.Parse(split[2].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    var w = float.Parse(split[3].Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    m_Color = new Color(x, y, z, w);
                    isColor = true;
                }
                else if (value.StartsWith("AA") && value.EndsWith("AA"))
                {
                    // Drops the two marker characters at each end and expects five '|'-separated
                    // parts in ToString's order. The three vectors go through ParseToVector2.
                    var postTrim = value.Substring(2, value.Length - 4);
                    var splited = postTrim.Split('|');
                    var texId = splited[0];
                    var offset = splited[1].ParseToVector2();
                    var tilling = splited[2].ParseToVector2();
                    var speed = splited[3].ParseToVector2();
                    var speedPrefix = splited[4];
                    this.texInfo = new TexInfo { TexID = texId, Offset = offset, Speed = speed, Tilling = tilling, SpeedPrefix = speedPrefix };
                }
                else if (float.TryParse(value, out var floatV))
                {
                    this.objValue = floatV;
                }
                else
                {
                    this.objValue = value;
                }
            }

            /// <summary>
            /// Null unless this value was built from texture text or from a TexInfo.
            /// </summary>
            public TexInfo GetTextureInfo()
            {
                if (this.texInfo != null) return this.texInfo;
                return null;
            }
            public static explicit operator TexInfo(ShaderValue v)
            {
                return v.texInfo;
            }

            /// <summary>
            /// Null and non-color values give the default Color, (0,0,0,0).
            /// </summary>
            public static implicit operator Color(ShaderValue v)
            {
                if (v == null) return new Color();
                else if (v.isColor)
                {
                    return v.m_Color;
                }
                else
                {
                    return new Color();
                }
            }
            /// <summary>
            /// Colors print through Color.ToString and everything else through objValue. Unlike
            /// ToString, texture records are not part of this form.
            /// </summary>
            public static implicit operator string(ShaderValue v)
            {
                if (v == null) return null;

                if (v.isColor)
                {
                    return v.m_Color.ToString();
                }
                else
                {
                    return v.objValue.ToString();
                }

            }
            /// <summary>
            /// Null values and colors give 0. Otherwise objValue is unboxed, which succeeds only
            /// when it holds a float.
            /// </summary>
            public static implicit operator float(ShaderValue v)
            {
                if (v == null) return 0;
                if (v.isColor)
                {
                    return 0;
                }
                else
                {
                    return (float)v.objValue;
                }
            }

            public static implicit operator ShaderValue(Color c)
            {
                var result = new ShaderValue();
                result.m_Color = c;
                result.isColor = true;
                return result;
            }
            public static implicit operator ShaderValue(float value)
            {
                var result = new ShaderValue();
                result.objValue = value;

                return result;
            }
            public static implicit operator ShaderValue(string value)
            {
                var result = new ShaderValue();
                result.objValue = value;
                return result;
            }
            public static implicit operator ShaderValue(Texture value)
            {
                Debug.LogError("Should replace tex to texId");
                return null;
            }
            public static implicit operator ShaderValue(TexInfo info)
            {
                var result = new ShaderValue();
                result.texInfo = info;
                return result;
            }
            /// <summary>
            /// Unpacks a texture record as (texture, speed, offset, tiling, prefix), with speed
            /// before offset, unlike the text form. A Base64 id is decoded into a new texture, and
            /// any other id is logged and leaves the texture null. The value must hold a TexInfo.
            /// </summary>
            public static implicit operator (Texture2D, Vector2, Vector2, Vector2, string)(ShaderValue sv)
            {
                (Texture2D, Vector2, Vector2, Vector2, string) reVal = new();
                if (sv.texInfo.TexID.TryValidBase64String(out var bytes))
                {

                    Texture2D tex = new Texture2D(1, 1);
                    tex.LoadImage(bytes);
                    reVal.Item1 = tex;
                }
                else
                {
                    Debug.LogError($"load texture from texture id.");
                }
                reVal.Item2 = sv.texInfo.Speed;
                reVal.Item3 = sv.texInfo.Offset;
                reVal.Item4 = sv.texInfo.Tilling;
                reVal.Item5 = sv.texInfo.SpeedPrefix;
                return reVal;
            }
            /// <summary>
            /// Each call returns a new Texture2D, since LoadImage resizes the 1x1 placeholder to
            /// the image. Without a record, or with a non-Base64 id, the result is null.
            /// </summary>
            public static implicit operator Texture2D(ShaderValue sv)
            {
                if (sv.texInfo != null)
                {
                    var texId = sv.texInfo.TexID;

                    if (texId.TryValidBase64String(out var bytes))
                    {
                        Texture2D tex = new Texture2D(1, 1);
                        tex.LoadImage(bytes);
                        return tex;
                    }
                    else
                    {
                        Debug.LogError($"load texture from texture id.");
                    }
                }
                return null;
            }
        }
    }
    /// <summary>
    /// 定义TMP的材质字段(4个含参基槽贴图——法线贴图(未实机测试了)；高光贴图；水雾贴图;UV动画速度属性(需要额外存储.new!))
    /// </summary>
    public class ShaderPropertyTMPTextureSet : ShaderProperty
    {
        /// <summary>
        /// The empty-string value holds no TexInfo, so WriteTo writes nothing for this entry until
        /// Reload runs.
        /// </summary>
        public ShaderPropertyTMPTextureSet()
        {
            Value = new ShaderValue("");
        }
        // _XXTex
        public ShaderPropertyTMPTextureSet(string name, string texID = "", Vector2 offset = default, Vector2 tilling = default, Vector2 speed = default, string speed_prefix = "")
        {
            Reload(name, texID, offset, tilling, speed, speed_prefix);
        }


        public void LoadMaterial(Material mat,string matName)
        {
        }

        /// <summary>
        /// 同构于!ReSeed 一般作为 <see cref="ShaderPropertyBlock"/> 中的持久成员使用.
        /// </summary>
        /// <remarks>
        /// 初始化时应当考虑设置 <seealso cref="FieldName"/> 和 <seealso cref="Value"/> 类型,将这两个字段全部清空,并载入重设.
        /// </remarks>
        public void Reload(string name,string texID = "", Vector2 offset = default, Vector2 tilling = default, Vector2 speed = default, string speed_prefix = "")
        {   
            // Afterwards this is a Texture entry whose Value holds a parsed texture record.
            this.FieldName = name;
            this.Type = ShaderPropertyType.Texture;
            this.Value = ReSeed(name, texID, offset, tilling, speed, speed_prefix);
        }
        /// <summary>
        /// UV动画启用参数.
        /// </summary>
        public static ShaderValue ReSeed(string FieldName,string texID = "", Vector2 offset = default, Vector2 tilling = default, Vector2 speed = default, string speed_prefix = "")
        {
            // Only an empty prefix is derived, and only from a name ending in "Tex"; other names
            // keep an empty prefix.
            if (string.IsNullOrEmpty(speed_prefix) && FieldName.EndsWith("Tex"))
            {
                // 将占位符替换为具体的贴图后缀.
                speed_prefix = FieldName.Substring(0, FieldName.Length - 3) + "UVSpeed";
            }

            // The record is built as text and parsed back. ReSeed("_FaceTex", "id", (0,0), (1,1),
            // (0.5,0)) yields "AAid|(0,0)|(1,1)|(0.5,0)|_FaceUVSpeedAA" before the constructor
            // splits it.
            return new($"AA{texID}|({offset.x},{offset.y})|({tilling.x},{tilling.y})|({speed.x},{speed.y})|{speed_prefix}AA");
        }
    }
}
