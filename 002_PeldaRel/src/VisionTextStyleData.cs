using System;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel;

#nullable enable
/// <summary>
/// 描述文字参数段的数据类, 特化3个模块
/// </summary>
[Serializable]
[Obsolete("这是要一个旧版本的内容.")]
public class VisionTextStyleData
{
    /// <summary>
    /// 该内容已经放弃使用, 不再提供该内容
    /// </summary>
    public VisionTextStyleData() { }

    public VisionTextStyleData(Material mat)
    {
        Shader = mat.shader.name;

        // Only the two TMP distance-field shaders are captured; any other shader logs an error and
        // leaves Fields null.
        switch (Shader)
        {
            case SHADER_SDF:
                LoadFieldsbySDF(mat);
                break;
            case SHADER_SDF_MOBILE:
                LoadFieldsbySDF_MOBILE(mat);
                break;
            default:
                Debug.LogError($"UnKnowShaderInfo:{Shader}");
                break;
        }
    }

    public string Shader;

    public ShaderProperty[] Fields;

    /// <summary>
    /// 标准SDD字体TMP
    /// </summary>
    private const string SHADER_SDF = "TextMeshPro/Distance Field";

    /// <summary>
    /// 移动端字体TMP
    /// </summary>
    private const string SHADER_SDF_MOBILE = "TextMeshPro/Mobile/Distance Field";

    /// <summary>
    /// 普通变量 ID FaceTexture Face
    /// </summary>
    private const string _FaceTex = "_FaceTex";

    /// <summary>
    /// 普通变量 ID FaceColor Face
    /// </summary>
    private const string _FaceColor = "_FaceColor";

    /// <summary>
    /// 普通变量 ID EdgeColor Face
    /// </summary>
    private const string _FaceDilate = "_FaceDilate";

    /// <summary>
    /// 普通变量 ID EdgeColor Border
    /// </summary>
    private const string _OutlineColor = "_OutlineColor";

    /// <summary>
    /// 普通变量 ID OutlineTex Border
    /// </summary>
    private const string _OutlineTex = "_OutlineTex";

    /// <summary>
    /// 普通变量 ID OutlineWidth Border
    /// </summary>
    private const string _OutlineWidth = "_OutlineWidth";

    /// <summary>
    /// 普通变量 ID OutlineSoftness Border
    /// </summary>
    private const string _OutlineSoftness = "_OutlineSoftness";

    /// <summary>
    /// 普通变量 ID GlowColor Glow
    /// </summary>
    private const string _GlowColor = "_GlowColor";

    /// <summary>
    /// 普通变量 ID Glow Offset
    /// </summary>
    private const string _GlowOffset = "_GlowOffset";

    /// <summary>
    /// 普通变量 ID Glow Inner
    /// </summary>
    private const string _GlowInner = "_GlowInner";

    /// <summary>
    /// 普通变量 ID Glow Outer
    /// </summary>
    private const string _GlowOuter = "_GlowOuter";

    /// <summary>
    /// 普通变量 ID Glow Power
    /// </summary>
    private const string _GlowPower = "_GlowPower";

    /// <summary>
    /// 普通变量 ID Border Shadow Color
    /// </summary>
    private const string _UnderlayColor = "_UnderlayColor";

    /// <summary>
    /// 普通变量 ID Border Shadow OffsetX
    /// </summary>
    private const string _UnderlayOffsetX = "_UnderlayOffsetX";

    /// <summary>
    /// 普通变量 ID Border Shadow OffsetY
    /// </summary>
    private const string _UnderlayOffsetY = "_UnderlayOffsetY";

    /// <summary>
    /// 普通变量 ID Border Shadow Dilate
    /// </summary>
    private const string _UnderlayDilate = "_UnderlayDilate";

    /// <summary>
    /// 普通变量 ID Border Shadow Softness
    /// </summary>
    private const string _UnderlaySoftness = "_UnderlaySoftness";

    /// <summary>
    /// 使用自由字段结构分析材质球数据
    /// </summary>
    /// <param name="mat"></param>
    /// <voarwrsion>V2</voarwrsion>
    private void LoadFieldsbySDF_MOBILE(Material mat)
    {
        // The mobile shader reads outline and underlay only when their keywords are enabled; glow
        // is never captured for it.
        List<string> keys = new(mat.shaderKeywords);

        List<ShaderProperty> fields = new();

        CollectFaceModule(mat, fields);

        if (keys.Contains("OUTLINE_ON"))
        {
            CollectOutlineModule(mat, fields);
        }

        if(keys.Contains("UNDERLAY_ON"))
        {
            CollectShadowModule(mat, fields);
        }

        Fields = fields.ToArray();
    }

    /// <summary>
    /// 使用自由字段结构分析材质球数据
    /// </summary>
    /// <param name="mat"></param>
    /// <voarwrsion>V2</voarwrsion>
    private void LoadFieldsbySDF(Material mat)
    {
        List<string> keys = new(mat.shaderKeywords);

        List<ShaderProperty> fields = new();

        // Every enabled keyword is stored first as a name-only property, so keywords precede the
        // module values in Fields.
        for (int i = 0; i < keys.Count; i++)
        {
            fields.Add(new (keys[i]));
        }

        CollectFaceModule(mat, fields);

        // On the standard shader the outline module is always captured, regardless of keywords.
        CollectOutlineModule(mat, fields);

        if (keys.Contains("UNDERLAY_ON"))
        {
            CollectShadowModule(mat, fields);
        }

        if (keys.Contains("GLOW_ON"))
        {
            CollectGlowModule(mat, fields);
        }

        Fields = fields.ToArray();
    }

    private void CollectGlowModule(Material mat, List<ShaderProperty> fields)
    {
        fields.Add(new(_GlowColor, mat.GetColor(_GlowColor)));
        fields.Add(new(_GlowOffset, mat.GetFloat(_GlowOffset)));
        fields.Add(new(_GlowInner, mat.GetFloat(_GlowInner)));
        fields.Add(new(_GlowOuter, mat.GetFloat(_GlowOuter)));
        fields.Add(new(_GlowPower, mat.GetFloat(_GlowPower)));

    }

    private void CollectShadowModule(Material mat, List<ShaderProperty> fields)
    {
        fields.Add(new(_UnderlayColor, mat.GetColor(_UnderlayColor)));
        fields.Add(new(_UnderlayOffsetX, mat.GetFloat(_UnderlayOffsetX)));
        fields.Add(new(_UnderlayOffsetY, mat.GetFloat(_UnderlayOffsetY)));
        fields.Add(new(_UnderlayDilate, mat.GetFloat(_UnderlayDilate)));
        fields.Add(new(_UnderlaySoftness, mat.GetFloat(_UnderlaySoftness)));
    }

    private void CollectOutlineModule(Material mat, List<ShaderProperty> fields)
    {
        var OC = mat.GetColor(_OutlineColor);
        fields.Add(new(_OutlineColor, OC));

        // Textures are stored by name only; an unassigned texture adds no entry at all.
        if (mat.HasProperty(_OutlineTex))
        {
            var ObjOut = mat.GetTexture(_OutlineTex);
            if (ObjOut != null)
            {
                fields.Add(new(_OutlineTex, GetTextureID(ObjOut)));
            }
        }

        var OutlineWidth = mat.GetFloat(_OutlineWidth);
        fields.Add(new(_OutlineWidth, OutlineWidth));
    }

    private void CollectFaceModule(Material mat, List<ShaderProperty> fields)
    {
        if (mat.HasProperty(_FaceTex))
        {
            var ObjFace = mat.GetTexture(_FaceTex);
            if (ObjFace != null)
            {
                fields.Add(new(_FaceTex, GetTextureID(ObjFace)));
            }
        }

        var Ftint = mat.GetColor(_FaceColor);
        fields.Add(new(_FaceColor, Ftint));

        var Fdialte = mat.GetFloat(_FaceDilate);
        fields.Add(new(_FaceDilate, Fdialte));

        // Outline softness is collected with the face module, so it is present even when the
        // outline module is skipped.
        fields.Add(new(_OutlineSoftness, mat.GetFloat(_OutlineSoftness)));
    }

    private string GetTextureID(Texture mainTex) => $"{mainTex.name}";


    public override string ToString()
    {
        return VisionHelper.ToJson(this, false);
    }

    private static string? defaultStyleString = null;

    internal static string ReadDefaultStyleString()
    {
        // The default style is built once from a throwaway material and cached; an empty result is
        // rebuilt on the next call.
        if (string.IsNullOrEmpty(defaultStyleString))
        {
            defaultStyleString = VisionHelper.ToJson(new VisionTextStyleData(new Material(UnityEngine.Shader.Find(SHADER_SDF_MOBILE))), false);
        }

        return defaultStyleString!;
    }

    #region 编辑器扩展

    private static ShaderProperty ShaderProperty_OdinUI(ShaderProperty input)
    {
        return ShaderProperty.OdinUI(input);
    }
    #endregion
}
