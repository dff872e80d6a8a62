/*
 * Point shape kinds: equidistant circle, circle, rect and square.
 */
using UnityEngine;

public enum PointType
{
      EquidistantCircle,
      Circle,
      Rect,
      Square
}
