/*
 * Abstract base for character resources: subclasses supply the content source, the character
 * object and its data, while callers set the hash, thumbnail and animation state list.
 */
using System.Collections.Generic;
using Evravel.Data.Character;
using RestSharp;
using TMPro;
using UnityEngine;

public abstract class ResourceContentCharacter : ResourceContent
{
    public override abstract ContentSource Source
    {
        get;
    }
    public abstract CharacterObject Character { get; }
    public abstract VisionCharacter CharacterData { get; }
    public string hash { get; set; }
    public Texture thumbnail { get; set; }
    public List<AnimationStateInfo> animationInfos { get; set; }
}
