/*
 * Builds a catalogue of built-in canvas animation templates once, in the static constructor, and
 * files it under three category keywords. Each category list holds one entry: a thumbnail loaded
 * through the resource manager, a GUID equal to the texture name, and a preconfigured sample
 * animation with an empty target guid. Callers read the show and exit lists through the two
 * internal getters.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CanvasAnimateDataUtil
{
	/// <summary>
	/// Keyed only by the three keyword constants below; a lookup with any other key throws
	/// KeyNotFoundException.
	/// </summary>
	private static Dictionary<string, ICollection<ICanvasAnimateData>> map;

	const string typeKeyword_show = "出场";
	const string typeKeyword_strong = "强调";
	const string typeKeyword_disappear = "退出";

	static CanvasAnimateDataUtil()
	{
		map = new Dictionary<string, ICollection<ICanvasAnimateData>>();
		map.Add(typeKeyword_show, collectBuiltInAnimateShow());
		map.Add(typeKeyword_strong, collectBuiltInAnimateStrong());
		map.Add(typeKeyword_disappear, collectBuiltInAnimateExit());
	}

	/// <summary>
	/// Loads a thumbnail by resource name; each entry below reuses that same string as its GUID.
	/// </summary>
	private static Texture2D GetTexture(string texName) => PeldaRel.ResMgr.Data.Load<Texture2D>(texName);

	/// <summary>
	/// Exit category: a 0.2-second hide animation starting at time 0.
	/// </summary>
	private static ICollection<ICanvasAnimateData> collectBuiltInAnimateExit() =>
		new List<ICanvasAnimateData>()
		{
			new ICanvasAnimateData()
			{
				CustomThumbnail = GetTexture("icanim_InstanceHide"),
                GUID = "icanim_InstanceHide",
				Name = "无",
				sampleInstance = new icanim_InstanceHide()
				{
					StartTime = 0,
					DisplayName = "示例动画",
					Length = 0.2f,
					targetGuid = ""
				}
			}
		};

	private static ICollection<ICanvasAnimateData> collectBuiltInAnimateStrong() =>
		new List<ICanvasAnimateData>()
		{
			new ICanvasAnimateData()
			{
				CustomThumbnail = GetTexture("icanim_KeepVisible"),
                GUID = "icanim_KeepVisible",
				Name = "无",
				sampleInstance = new icanim_KeepVisible()
				{
					StartTime = 0,
					DisplayName = "示例动画",
					Length = 1,
					targetGuid = ""
				}
			}
		};

	private static ICollection<ICanvasAnimateData> collectBuiltInAnimateShow() =>
		new List<ICanvasAnimateData>()
		{
			new ICanvasAnimateData()
			{
				CustomThumbnail = GetTexture("icanim_InstanceShow"),
                GUID = "icanim_InstanceShow",
				Name = "无",
				sampleInstance = new icanim_InstanceShow()
				{
					StartTime = 0,
					DisplayName = "示例动画",
					Length = 0.2f,
					targetGuid = ""
				}
			}
		};

	/// <summary>
	/// Returns the stored collection itself rather than a copy, so a caller that changes it changes
	/// what every later caller sees.
	/// </summary>
	internal static ICollection<ICanvasAnimateData> GetShowGraphicAnimates() => map[typeKeyword_show];
	internal static ICollection<ICanvasAnimateData> GetExitGraphicAnimates() => map[typeKeyword_disappear];
}
