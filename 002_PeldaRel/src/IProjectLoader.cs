/*
 * Loads an IVisionProject from a file, either directly or with progress, abort and completion
 * callbacks.
 */
using System;

public interface IProjectLoader
{
      IVisionProject Load(string file);
      void LoadAsync(string file, Action<string, IVisionProject, bool> callback, Action<string, float> onprogress, Action onAbort);
}
