/*
 * Two lifecycle enums: canvas stages in order, and graphic states numbered upward from undefine at
 * -1.
 */
using UnityEngine;

public enum VisionCanvasState
{
    sleep,
    waking,
    running,
    exiting,
    retire
}
public enum VisionGraphicState
{
    undefine = -1,
    noactive = 0,
    activating = 1,
    actived = 2,
    deactivating = 3,
    deactived = 4
}
