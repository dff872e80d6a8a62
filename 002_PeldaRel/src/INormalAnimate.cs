/*
 * Playable object that adds a flow method to seek, prepare and quit.
 */
using UnityEngine;

internal interface INormalAnimate: IPlayableObject
{
      void flow();
}
