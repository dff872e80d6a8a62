/*
 * A graphic clip that gets a new GUID from UidGenerator.GetShortId when it is constructed.
 */
using UnityEngine;

public class RawImageClip : GraphicClip
{
    public VisionImageData ExtraData;
    
    public RawImageClip() {
        this.GUID = UidGenerator.GetShortId();
    }
}
