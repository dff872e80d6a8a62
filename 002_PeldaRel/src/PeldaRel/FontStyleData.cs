/*
 * Describes a serializable font style for TextMeshPro SDF materials: a shader name, the enabled
 * keywords kept as one pipe-joined string, the list of optional keywords, and shader properties
 * grouped into named blocks. Two static templates build the default blocks for the full and the
 * mobile SDF shader and switch on every optional keyword. CreateFrom picks a template by the
 * material's shader name and then fills the template's fields with the values currently on the
 * material, so the template decides which properties are read. SetFeatures, GetFeatures and
 * HasFeature all work on the single Features string, and SyncPropertyBlock merges one property
 * into the blocks by field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using PeldaRel.FontMats;

namespace PeldaRel
{
    /// <summary>
    ///     字体样式数据
    /// </summary>
    [Serializable]
    public class FontStyleData
    {
        /// <summary>
        /// 文件的存储格式
        /// </summary>
        [IgnoreAttribute]
        public const string FILE_EXTENSION = ".vtsd";

        /// <summary>
        /// 支持的SDF着色器文件名
        /// </summary>
        [IgnoreAttribute]
        public const string SHADER_SDF = "TextMeshPro/Distance Field";

        /// <summary>
        /// 手机精简样式
        /// </summary>
        [IgnoreAttribute]
        public const string SHADER_SDF_MOBILE = "TextMeshPro/Mobile/Distance Field";

        /// <summary>
        /// 字体纹理变量
        /// </summary>
        [IgnoreAttribute]
        public const string _FaceTex = "_FaceTex";

        /// <summary>
        /// 字体颜色
        /// </summary>
        [IgnoreAttribute]
        public const string _FaceColor = "_FaceColor";

        /// <summary>
        /// 字体粗细
        /// </summary>
        [IgnoreAttribute]
        public const string _FaceDilate = "_FaceDilate";

        /// <summary>
        /// 轮廓线颜色
        /// </summary>
        [IgnoreAttribute]
        public const string _OutlineColor = "_OutlineColor";

        /// <summary>
        /// 轮廓线内部贴图
        /// </summary>
        [IgnoreAttribute]
        public const string _OutlineTex = "_OutlineTex";

        /// <summary>
        /// 轮廓线宽度
        /// </summary>
        [IgnoreAttribute]
        public const string _OutlineWidth = "_OutlineWidth";

        /// <summary>
        /// 轮廓线的边缘过渡
        /// </summary>
        [IgnoreAttribute]
        public const string _OutlineSoftness = "_OutlineSoftness";

        /// <summary>
        /// 发光色
        /// </summary>
        [IgnoreAttribute]
        public const string _GlowColor = "_GlowColor";

        /// <summary>
        /// 发光的范围
        /// </summary>
        [IgnoreAttribute]
        public const string _GlowOffset = "_GlowOffset";

        /// <summary>
        /// 发光边缘的内侧
        /// </summary>
        [IgnoreAttribute]
        public const string _GlowInner = "_GlowInner";

        /// <summary>
        /// 发光边缘的外侧
        /// </summary>
        [IgnoreAttribute]
        public const string _GlowOuter = "_GlowOuter";

        /// <summary>
        /// 发光强度
        /// </summary>
        [IgnoreAttribute]
        public const string _GlowPower = "_GlowPower";

        /// <summary>
        /// 投影底色
        /// </summary>
        [IgnoreAttribute]
        public const string _UnderlayColor = "_UnderlayColor";

        /// <summary>
        /// 投影的X偏移
        /// </summary>
        [IgnoreAttribute]
        public const string _UnderlayOffsetX = "_UnderlayOffsetX";

        /// <summary>
        /// 投影的Y偏移
        /// </summary>
        [IgnoreAttribute]
        public const string _UnderlayOffsetY = "_UnderlayOffsetY";

        /// <summary>
        /// 投影的范围
        /// </summary>
        [IgnoreAttribute]
        public const string _UnderlayDilate = "_UnderlayDilate";

        /// <summary>
        /// 投影的边缘过度效果
        /// </summary>
        [IgnoreAttribute]
        public const string _UnderlaySoftness = "_UnderlaySoftness";

        /// <summary>
        /// 样式名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 样式ID，用于附加到样式上的身份ID
        /// </summary>
        public string FontID;

        /// <summary>
        /// 着色器实例名
        /// </summary>
        public string Shader;

        /// <summary>
        /// 正在使用的特性
        /// </summary>
        public string Features;

        /// <summary>
        /// 可用的着色器特性说明
        /// </summary>
        public string[] Optional;

        /// <summary>
        /// 字体参数
        /// </summary>
        public ShaderPropertyBlock[] Properties;

        /// <summary>
        /// Builds Features by trimming each keyword and joining them with a pipe between
        /// neighbours, so {" GLOW_ON", "UNDERLAY_ON "} becomes "GLOW_ON|UNDERLAY_ON". Null or empty
        /// input stores an empty string, while a null element inside the array throws on Trim.
        /// </summary>
        public void SetFeatures(string[] features)
        {
            if (features == null || features.Length == 0)
            {
                this.Features = "";
                return;
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < features.Length; i++)
            {
                stringBuilder.Append(features[i].Trim());
                // The separator is added only when another element follows, so the result has no
                // leading or trailing pipe.
                if (i + 1 < features.Length)
                {
                    stringBuilder.Append("|");
                }
            }
            this.Features = stringBuilder.ToString();
        }

        /// <summary>
        /// Splits Features on the pipe, reversing SetFeatures. An empty Features yields a
        /// one-element array holding an empty string, and a null Features throws.
        /// </summary>
        public string[] GetFeatures()
        {
            return this.Features.Split(new char[]
            {
                    '|'
            });
        }

        /// <summary>
        /// 查询是否启用特定特性
        /// </summary>
        public bool HasFeature(string feature)
        {
            if (string.IsNullOrEmpty(feature))
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.Features))
            {
                return false;
            }
            // Matching is by substring, not by whole keyword: with Features
            // "UNDERLAY_ON|UNDERLAY_INNER", asking for "UNDERLAY" returns true.
            return this.Features.Contains(feature);
        }

        /// <summary>
        /// 带投影的SDF着色器配置模板
        /// </summary>
        public static FontStyleData Template_TMPro_SDF()
        {
            // The full shader template lists four optional keywords. Its FACE block carries a
            // texture set, colour, dilate and outline softness, and its OUTLINE block carries
            // colour, texture and width. UNDERLAY and GLOW blocks come from ShaderPropertyBlock.
            string shader = FontStyleData.SHADER_SDF;
            FontStyleData data = new FontStyleData
            {
                Shader = shader,
                Name = "标准复合样式",
                FontID = "",
                Optional = new string[]
                {
                    "BEVEL_ON",
                    "UNDERLAY_ON",
                    "UNDERLAY_INNER",
                    "GLOW_ON"
                },
                Properties = new ShaderPropertyBlock[]
                {
                    new ShaderPropertyBlock
                    {
                        BlockName = "FACE",
                        Fields = new ShaderProperty[]
                        {
                            new ShaderPropertyTMPTextureSet(
                                FontStyleData._FaceTex, "", default(Vector2), default(Vector2), default(Vector2), ""
                            ),
                            new ShaderProperty(FontStyleData._FaceColor, Color.white),
                            new ShaderProperty(FontStyleData._FaceDilate,    0f),
                            new ShaderProperty(FontStyleData._OutlineSoftness,    0.1f)
                        }
                    },
                    new ShaderPropertyBlock
                    {
                        BlockName = "OUTLINE",
                        Fields = new ShaderProperty[]
                        {
                            new ShaderProperty(FontStyleData._OutlineColor, Color.grey),
                            new ShaderPropertyTMPTextureSet(FontStyleData._OutlineTex, "", default(Vector2), default(Vector2), default(Vector2), ""),
                            new ShaderProperty(FontStyleData._OutlineWidth,      0.1f),
                        }
                    },
                    ShaderPropertyBlock.UNDERLAY,
                    ShaderPropertyBlock.GLOW
                }
            };
            // Enables every optional keyword, so a fresh template starts with all of its listed
            // features on: "BEVEL_ON|UNDERLAY_ON|UNDERLAY_INNER|GLOW_ON".
            data.SetFeatures(data.Optional);
            return data;
        }

        /// <summary>
        /// 轻量的手机SDF着色器配置模板
        /// </summary>
        public static FontStyleData Template_TMPro_SDF_Mobile()
        {
            // The mobile template has no texture properties and no GLOW block. Its keywords are
            // OUTLINE_ON, UNDERLAY_ON and UNDERLAY_INNER, and all three are enabled at the end.
            string shader = FontStyleData.SHADER_SDF_MOBILE;
            FontStyleData data = new FontStyleData
            {
                Shader = shader,
                Name = "标准精简样式",
                FontID = "",
                Optional = new string[]
                {
                    "OUTLINE_ON",
                    "UNDERLAY_ON",
                    "UNDERLAY_INNER"
                },
                Properties = new ShaderPropertyBlock[]
             {
                    new ShaderPropertyBlock
                    {
                        BlockName = "FACE",
                        Fields = new ShaderProperty[]
                        {
                            new ShaderProperty(FontStyleData._FaceColor,    Color.white),
                            new ShaderProperty(FontStyleData._FaceDilate,    0f),
                            new ShaderProperty(FontStyleData._OutlineSoftness,    0.1f)
                        }
                    },
                    new ShaderPropertyBlock
                    {
                        BlockName = "OUTLINE",
                        Fields = new ShaderProperty[]
                        {
                            new ShaderProperty(FontStyleData._OutlineColor, Color.grey),
                            new ShaderProperty(FontStyleData._OutlineWidth,      0.1f),
                        }
                    },
                    ShaderPropertyBlock.UNDERLAY
                 }
            };
            data.SetFeatures(data.Optional);
            return data;
        }

        /// <summary>
        /// Walks every block and field and reads the material's value under each FieldName
        /// according to the field's declared Type. Properties absent from the template are never
        /// read, and fields of other types keep their template default after a warning.
        /// </summary>
        public void LoadPropsertiesFromCurrentTemplate(Material target)
        {
            foreach (ShaderPropertyBlock shaderPropertyBlock in this.Properties)
            {
                foreach (ShaderProperty shaderProperty in shaderPropertyBlock.Fields)
                {
                    switch (shaderProperty.Type)
                    {
                        case ShaderPropertyType.Color:
                            // The material colour is turned into a ShaderValue through the cast
                            // before being stored.
                            shaderProperty.Value = (ShaderProperty.ShaderValue)target.GetColor(shaderProperty.FieldName);
                            break;

                        case ShaderPropertyType.Texture:
                            // Texture fields read themselves from the material, so the texture set
                            // can take more than one value from it.
                            shaderProperty.ReadFrom(target);
                            break;

                        case ShaderPropertyType.Float:
                            // A float is wrapped in a temporary ShaderProperty with the same name
                            // and copied in through SetAs, so the field is updated in place.
                            shaderProperty.SetAs(new ShaderProperty(shaderProperty.FieldName, target.GetFloat(shaderProperty.FieldName)));
                            break;

                        default:
                            Debug.LogWarning("SKIP:" + shaderProperty.FieldName);
                            break;
                    }
                }
            }
        }

        public void ReadFrom(VisionTextStyleData dat)
        {
            // Logs the upgrade notice, then copies the shader name from the older style data.
            EvravelDebug.Tips("旧版本字幕样式文件升级到新版本");
            this.Shader = dat.Shader;
            foreach (ShaderProperty shaderProperty in dat.Fields)
            {
            }
        }

        /// <summary>
        /// Merges a property into the blocks by field name. A null property or an empty FieldName
        /// is ignored. Any exception is swallowed, so a failure part way can leave Properties
        /// partly changed with no sign to the caller.
        /// </summary>
        private void SyncPropertyBlock(ShaderProperty property)
        {
            try
            {
                string pName = property == null ? null : property.FieldName;
                if (string.IsNullOrEmpty(pName))
                {
                    return;
                }
                // Searches blocks in array order and fields in block order. Only the first field
                // with a matching name is updated and the method returns, so later duplicates are
                // left as they were.
                for (int i = 0; i < this.Properties.Length; i++)
                {
                    ShaderPropertyBlock block = Properties[i];
                    for (int j = 0; j < block.Fields.Length; j++)
                    {
                        ShaderProperty shaderProperty = block.Fields[j];
                        if (string.Equals(shaderProperty.FieldName, pName))
                        {
                            shaderProperty.SetAs(property);
                            return;
                        }
                    }
                }
                // A name found in no block goes into a block named "Other", which is reused if
                // present.
                string blockName = "Other";
                ShaderPropertyBlock other = Properties.Where(block => string.Equals(block.BlockName, blockName)).FirstOrDefault();
                if (other == null)
                {
                    other = new ShaderPropertyBlock
                    {
                        BlockName = blockName,
                    };
                    // The array cannot grow in place, so a new array is built from the existing
                    // blocks plus the new block and assigned back to Properties.
                    List<ShaderPropertyBlock> blocks = new List<ShaderPropertyBlock>();
                    if (Properties != null && Properties.Length > 0)
                    {
                        blocks.AddRange(Properties);
                    }
                    blocks.Add(other);
                    Properties = blocks.ToArray();
                }

                ShaderProperty shaderPropertyTarget = other.Fields.Where(@field => @field.FieldName.Equals(pName)).FirstOrDefault();
                if (shaderPropertyTarget == null)
                {
                    // Grows Fields by one: with two fields, a three-slot array is made, both are
                    // copied and an empty ShaderProperty goes at index 2. SetAs below fills it.
                    int oldLength = other.Fields.Length;
                    ShaderProperty[] newFields = new ShaderProperty[oldLength + 1];
                    other.Fields.CopyTo(newFields, 0);
                    shaderPropertyTarget = new ShaderProperty();
                    newFields[oldLength] = shaderPropertyTarget;

                    other.Fields = newFields;
                }
                // Runs both for a field just appended and for an existing "Other" field with the
                // same name, so repeated syncs overwrite rather than add.
                shaderPropertyTarget.SetAs(property);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null for any shader other than the two supported names, after logging an error.
        /// A null material throws before the try block is reached.
        /// </summary>
        public static FontStyleData CreateFrom(Material fontMaterial)
        {
            string shaderName = fontMaterial.shader.name;
            FontStyleData sdfStyle = null;
            // A null shader name takes the same error path as an unsupported one.
            if (shaderName != null)
            {
                if (shaderName == FontStyleData.SHADER_SDF)
                {
                    sdfStyle = FontStyleData.Template_TMPro_SDF();
                }
                else
                {
                    if (shaderName == FontStyleData.SHADER_SDF_MOBILE)
                    {
                        sdfStyle = FontStyleData.Template_TMPro_SDF_Mobile();
                    }
                    else
                    {
                        Debug.LogError(shaderName + " is not suppoerted");
                    }
                }
            }
            else
            {
                Debug.LogError(shaderName + " is not suppoerted");
            }
            // Errors while reading values are swallowed, so the returned template may hold a mix
            // of material values and template defaults.
            try
            {
                if (sdfStyle != null)
                {
                    sdfStyle.LoadPropsertiesFromCurrentTemplate(fontMaterial);
                }
            }
            catch
            {
            }
            return sdfStyle;
        }
    }
}
