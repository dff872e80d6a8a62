/*
 * Small collection helpers: an add-or-replace for dictionaries and two linear searches for the
 * float closest to a target, one giving its index and one its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class CSharpClassesExtension
{
    /// <summary>
    /// A null dictionary is ignored; an existing key gets its value replaced instead of the
    /// exception Dictionary.Add would raise.
    /// </summary>
    public static void AddOrCover<k,v>(this Dictionary<k,v> dict,k key,v value)
    {
        if (dict == null)
            return;
        if (dict.ContainsKey(key))
        {
            dict[key] = value;
        }
        else
        {
            dict.Add(key, value);
        }    
    }

    public static int FindNearestValueIndex(List<float> valueList, float now)
	{
		if(valueList == null ||  valueList.Count()== 0)
		{			
			throw new System.ArgumentException("The list cannot be null or empty.");
		}

		float minDifference = float.PositiveInfinity;
		// Only a strictly smaller difference moves the index, so ties keep the earliest one: [1,
		// 3] with now = 2 returns 0.
		int nearestIndex = 0;

		for (int i = 0; i < valueList.Count; i++)
		{
			float value = valueList[i];
			float difference = System.Math.Abs(now - value);
			if (difference < minDifference)
			{
				minDifference = difference;
				nearestIndex = i;
			}
		}

		return nearestIndex;
	}

    public static float FindNearestValue(this IEnumerable<float> floatList, float now)
    {
        if (floatList == null || floatList.Count() == 0)
        {
            throw new System.ArgumentException("The list cannot be null or empty.");
        }

        // Seeding with the first element keeps the first of equally close values; a lazy sequence
        // may be enumerated up to three times here.
        float nearestValue = floatList.FirstOrDefault();
        float minDifference = System.Math.Abs(now - nearestValue);

        foreach (float value in floatList)
        {
            float difference = System.Math.Abs(now - value);
            if (difference < minDifference)
            {
                nearestValue = value;
                minDifference = difference;
            }
        }

        return nearestValue;
    }

}
