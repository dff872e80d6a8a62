/*
 * Shader property kinds, where Unknow is -1 and the rest count up from zero.
 */
using System;
using UnityEngine;

public enum ShaderProfilePropertyType
{
      Unknow = -1,
      Color = 0,
      Vector = 1,
      Float = 2,
      Range = 3,
      Texture = 4
}
