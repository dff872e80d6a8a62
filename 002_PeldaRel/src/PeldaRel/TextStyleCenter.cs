/*
 * Holds two empty private maps from an int key to a style string and to VisionTextStyleData.
 */
using System.Collections.Generic;

using PeldaRel.Common;

namespace PeldaRel
{
    public class TextStyleCenter
    {


        Dictionary<int, string> styles = new Dictionary<int, string>();
        Dictionary<int, VisionTextStyleData> styleDatas = new Dictionary<int, VisionTextStyleData>();

    }
}
