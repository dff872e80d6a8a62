/*
 * ImportFile hands the resulting GameObject to a callback, while the properties report progress,
 * message, error and completion.
 */
using System;
using UnityEngine;

public interface IVisionImportor
{
      bool IsWorking { get; }
      float Progress { get; }
      string Message { get; }
      bool Error { get; }
      bool IsDone { get; }

      /// <summary>
      /// When omitted, title is empty, filetype is fbx and useDefloader is false.
      /// </summary>
      void ImportFile(string filename, Action<GameObject> callback, string title = "", string filetype = "fbx", bool useDefloader = false);
      void Abort();
}
