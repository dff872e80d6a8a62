/*
 * Playback contract for seeking to a float time, preparing, and quitting play.
 */
using UnityEngine;

public interface IPlayableObject
{
      void Seek(float time);
      void Prepare();
      void QuitPlay();
}
