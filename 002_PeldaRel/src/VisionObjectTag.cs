/*
 * Object categories with sentinel values: MissingRag at -1, Untag at 0 and Custom at 65535.
 */
using UnityEngine;

public enum VisionObjectTag
{
    MissingRag = -1,
    Untag = 0,
    Level = 1,
    Human = 2,
    Object = 3,
    Particle =4,
    Custom = 65535
}
