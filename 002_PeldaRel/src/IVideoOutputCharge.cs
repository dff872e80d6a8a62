/*
 * Video output progress view with activation, progress and text updates, and a cancel-click
 * callback.
 */
using System;

public interface IVideoOutputCharge
{
      Action onCancelClick { get; set; }

      void Prepare();
      void Active();
      void Deactive();
      void UpdateProgress(float progress);
      void UpdateText(string message);
}
