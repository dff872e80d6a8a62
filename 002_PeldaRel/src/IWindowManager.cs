/*
 * Window control contract: location and size within min and max limits, plus DragMove, Minisize,
 * FlexSize, MaxSize, Close and a display recheck.
 */
using System.Windows.Forms;
using UnityEngine;

interface IWindowManager
{
      bool isFullScreen { get; }
      Vector2Int localtion { get; set; }
      Vector2Int size { get; set; }
      Vector2Int maxSize { get; }
      Vector2Int minSize { get ;}

      void DragMove();
      void Minisize();
      void FlexSize();
      void MaxSize();
      void Close();
      void ReTestCurrentDisplay();
}
