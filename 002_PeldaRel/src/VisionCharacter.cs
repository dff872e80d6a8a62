/*
 * Holds a character's feature names, motions and emotion details, and answers feature checks
 * against the feature list. The lists start empty, so items can be added without null checks.
 */
using System.Collections.Generic;
using PeldaRel.ExAssets.ContentData;

public class VisionCharacter
{
	public static string FEATURE_TRIGGER_ANIM = "trigger-animator-controller";

	public static string FEATURE_EMOTION = "emotion";

	public static string FEATURE_BLINK = "blink";

	public static string FEATURE_MOUTH_SHAPE = "mouthshape";

	public string[] Features { get; set; }

	public bool EmptyFeatures
	{
		get
		{
			if (Features != null)
			{
				return Features.Length == 0;
			}
			return true;
		}
	}

	public bool advance_Speaking => isFeature(FEATURE_MOUTH_SHAPE);

	public bool advance_Blink => isFeature(FEATURE_BLINK);

	/// <summary>
	/// Matching is exact and case-sensitive, and a null or empty Features array answers false for
	/// every feature.
	/// </summary>
	private bool isFeature(string feature)
	{
		if (EmptyFeatures)
		{
			return false;
		}
		for (int i = 0; i < Features.Length; i++)
		{
			if (string.Equals(Features[i], feature))
			{
				return true;
			}
		}
		return false;
	}

	public List<VisionCharacterMotion> Motions = new List<VisionCharacterMotion>();

	public List<EmotionDetail> Emotions = new List<EmotionDetail>();
}
