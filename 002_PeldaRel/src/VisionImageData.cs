/*
 * An image identifier paired with the image's original size.
 */
using UnityEngine;

public class VisionImageData
{
    public string       ImageID;
    public Vector2      OriginSize;
}
