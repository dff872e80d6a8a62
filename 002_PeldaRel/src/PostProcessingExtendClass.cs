/*
 * Converts post-processing ParameterOverride values to and from a "TypeName|value" text form.
 * Export picks a GetValue type from the runtime class name, turns the value into a string with
 * ToString and writes "name|value" to a LitJson writer. Import splits such a string on '|' and
 * creates a new parameter of the named class. It fills the value with an enum parse, a number or
 * bool parse, or one of the ParseTo extension methods. Both directions key on the same set of
 * class names.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;


/// <summary>
/// PostProcessingExtendClass
/// 后期效果拓展类
/// </summary>
public static class PostProcessingExtendClass
{
    private static void RegisterImporter()
    {


    }

    #region 导出方案控制函数
    private static void export_ShaderParameter(ParameterOverride obj, JsonWriter writer){
		

		// GetType().Name is the short class name without namespace, so only these exact names
		// match a case.
		string type_name=obj.GetType().Name;
		// A type with no matching case keeps this empty value and is written as, say,
		// "SomeParameter|".
		var write_value=string.Empty;

		switch (type_name)
		{
			case "AmbientOcclusionModeParameter":
			write_value = obj.GetValue<AmbientOcclusionMode>().ToString();
			break;
			case "AmbientOcclusionQualityParameter":
			write_value = obj.GetValue<AmbientOcclusionQuality>().ToString();
			break;
			case "EyeAdaptationParameter":
			write_value = obj.GetValue<EyeAdaptation>().ToString();
			break;
			case "GradingModeParameter":
			write_value = obj.GetValue<GradingMode>().ToString();
			break;
			case "TonemapperParameter":
			write_value = obj.GetValue<Tonemapper>().ToString();
			break;
			case "KernelSizeParameter":
			write_value = obj.GetValue<KernelSize>().ToString();
			break;
			case "ScreenSpaceReflectionPresetParameter":
			write_value = obj.GetValue<ScreenSpaceReflectionPreset>().ToString();
			break;
			case "ScreenSpaceReflectionResolutionParameter":
			write_value = obj.GetValue<ScreenSpaceReflectionResolution>().ToString();
			break;
			case "VignetteModeParameter":
			write_value = obj.GetValue<VignetteMode>().ToString();
			break;
			case "FloatParameter":
			// ToString here and float.Parse on import both use the current culture, so "0.5" reads
			// back the same only under a culture with the same decimal separator.
			write_value = obj.GetValue<float>().ToString();
			break;
			case "IntParameter":
			write_value = obj.GetValue<int>().ToString();
			break;
			case "BoolParameter":
			write_value = obj.GetValue<bool>().ToString();
			break;
			case "ColorParameter":
			write_value = obj.GetValue<Color>().ToString();
			break;
			case "Vector2Parameter":
			write_value = obj.GetValue<Vector2>().ToString();
			break;
			case "Vector3Parameter":
			write_value = obj.GetValue<Vector3>().ToString();
			break;
			case "Vector4Parameter":
			write_value = obj.GetValue<Vector4>().ToString();
			break;
			case "SplineParameter":
			write_value = obj.GetValue<Spline>().ToString();
			break;
			case "TextureParameter":
			// A null texture writes an empty value instead of calling ToString on null.
			write_value = obj.GetValue<Texture>() != null ? obj.GetValue<Texture>().ToString() : string.Empty;
			break;


		}

		// Produces strings such as "FloatParameter|0.5" or "BoolParameter|True", the form
		// import_ShaderParameter reads back.
		writer.Write(type_name + "|" + write_value);

	}

	/// <summary>
	/// 导入 shader 参数
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	private static ParameterOverride import_ShaderParameter(string input)
	{

		//空值返回空
        if (string.IsNullOrEmpty(input) || input.Contains("|") == false)
        {
            // Empty text, or text with no separator, yields null, the same result as an unknown
            // type name.
            return null;
        }

        var type_name = string.Empty;
		var type_value= string.Empty;

        //被竖线分开的前半段和后半段
        string[] split = input.Split('|');
		type_name = split[0];

        if (split.Length > 1)
        {
            type_value = split[1];
        }

		switch (type_name)
		{
			case "AmbientOcclusionModeParameter":
			var aomp = new AmbientOcclusionModeParameter();
			// Enum cases go through GetEnum, so unreadable text gives the enum's zero value
			// instead of an exception.
			aomp.value = GetEnum<AmbientOcclusionMode>(type_value);
			return aomp;
			case "AmbientOcclusionQualityParameter":
			var aoqp = new AmbientOcclusionQualityParameter();
			aoqp.value = GetEnum<AmbientOcclusionQuality>(type_value);
			return aoqp;
			case "EyeAdaptationParameter":
			var eap = new EyeAdaptationParameter();
			eap.value = GetEnum<EyeAdaptation>(type_value);
			return eap;
			case "GradingModeParameter":
			var gmp = new GradingModeParameter();
			gmp.value = GetEnum<GradingMode>(type_value);
			return gmp;
			case "TonemapperParameter":
			var tmp = new TonemapperParameter();
			tmp.value = GetEnum<Tonemapper>(type_value);
			return tmp;
			case "KernelSizeParameter":
			var ksp = new KernelSizeParameter();
			ksp.value = GetEnum<KernelSize>(type_value);
			return ksp;
			case "ScreenSpaceReflectionPresetParameter":
			var ssrpp = new ScreenSpaceReflectionPresetParameter();
			ssrpp.value = GetEnum<ScreenSpaceReflectionPreset>(type_value);
			return  ssrpp;
			case "ScreenSpaceReflectionResolutionParameter":
			var ssrrp = new ScreenSpaceReflectionResolutionParameter();
			ssrrp.value = GetEnum<ScreenSpaceReflectionResolution>(type_value);
			return  ssrrp;
			case "VignetteModeParameter":
			var vmp = new VignetteModeParameter();
			vmp.value = GetEnum<VignetteMode>(type_value);
			return vmp;
			case "FloatParameter":
			var fp = new FloatParameter();
			// The numeric and bool cases throw on malformed text: "IntParameter|" passes an empty
			// string to int.Parse, which throws a FormatException.
			fp.value = float.Parse(type_value);
			return fp;
			case "IntParameter":
			var ip = new IntParameter();
			ip.value = int.Parse(type_value);
			return ip;
			case "BoolParameter":
			var bp = new BoolParameter();
			// bool.Parse accepts "True" and "False" in any letter case, which covers bool.ToString
			// output.
			bp.value = bool.Parse(type_value);
			return bp;
			case "ColorParameter":
			var cp = new ColorParameter();
			cp.value = type_value.ParseToColor();
			return cp;
			case "Vector2Parameter":
			var v2p = new Vector2Parameter();
			v2p.value = type_value.ParseToVector2();
			return v2p;
			case "Vector3Parameter":
			var v3p = new Vector3Parameter();
			v3p.value = type_value.ParseToVector3();
			return v3p;
			case "Vector4Parameter":
			var v4p = new Vector4Parameter();
			v4p.value = type_value.ParseToVector4();
			return v4p;
			case "SplineParameter":
			var sp = new SplineParameter();
			sp.value = type_value.ParseToSpline();
			return sp;
			case "TextureParameter":
			var tp = new TextureParameter();
			tp.value = type_value.ParseToTexture();
			return tp;
			default:
			return null;
		}
	}

	static T GetEnum<T>(string value) where T : struct
	{
		T result=default(T);
		// Enum.TryParse sets result to default(T) on failure and accepts member names or numeric
		// text. GetEnum<KernelSize>("bogus") returns default(KernelSize), the value 0.
		Enum.TryParse<T>(value,out result);
		return result;
	}



	#endregion

}
