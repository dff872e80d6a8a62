/*
 * Number field display modes, and navigation types where Undefined is -1.
 */
using System;
using UnityEngine;

public enum NumberFieldType
{
      Integer,
      Decimal,
      Degree,
      Radian,
      Percentage,
}

public enum NaviType
{
      Undefined = -1,
      NaviPath,
      NaviRotate
}
