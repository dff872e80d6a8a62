/*
 * Holds Texture2D frames in insertion order, with an index lookup.
 */
using UnityEngine;
using System.Collections.Generic;


internal class FramePackage
{
    List<Texture2D> textures;
    public FramePackage()
    {
        textures = new List<Texture2D>();
    }

    public void AddTex(Texture2D t) => textures.Add(t);

    public Texture2D this[int index]
    {
        // An index at or past the count returns null instead of throwing, so index 3 on a
        // two-texture package gives null.
        get { return textures.Count > index ? textures[index] : null; }
    }
}
