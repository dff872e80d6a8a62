/*
 * Disposable Unity color collection, readable by index or as a whole array, with bool-returning
 * adds.
 */
using System;
using UnityEngine;

public interface IColorCollection : IDisposable
{
      int Count
      {
            get;
      }

      Color[] GetColors();

      Color GetColor(int index);

      bool AddColor(Color color);

      bool AddColors(params Color[] colors);
}
