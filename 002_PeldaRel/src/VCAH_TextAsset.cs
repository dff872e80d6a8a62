/*
 * Routes a character bundle's text assets by lower-cased name. "config" supplies emotion details,
 * "features" a string array, "characterdataobject" the character's data object, and
 * "animationinfos" a list of animation state infos. Each branch except config catches parse errors
 * and logs the message, the exception and the raw text. Other names are only logged.
 */
using LitJson;
using System;
using UnityEngine;
using v3dCharacter.Character;
using PeldaRel.ExAssets.ContentData;

public class VCAH_TextAsset : IVisionCharacterAssetHandler
{
    public void Handle(UnityEngine.Object asset, ResourceContentCharacter data)
    {
        TextAsset textAsset = asset as TextAsset;
        string fileName = textAsset?.name;
        if (string.IsNullOrEmpty(fileName))
        {
            EvravelDebug.LogWarning("Meet an empty file name text asset.");
            return;
        }
        // Lower-casing lets names such as "Config" or "FEATURES" match these cases.
        switch (fileName.ToLower())
        {
            case "config":
                {
                    string json = textAsset.text;
                    // Not inside a try, so malformed config JSON throws to the caller.
                    LitJson.JsonData configData = LitJson.JsonMapper.ToObject(json);
                    string emotionsKey = "Emotions";
                    if (configData.Keys.Contains(emotionsKey))
                    {
                        JsonData emotions = configData[emotionsKey];
                        int count = emotions.Count;
                        for (int j = 0; j < count; j++)
                        {
                            EmotionDetail emotionDetail = EmotionDetail.CreateFrom(emotions[j]);
                            // Details are appended, so handling two config assets keeps both sets
                            // rather than replacing the first.
                            data.CharacterData.Emotions.Add(emotionDetail);
                        }
                    }
                    else
                    {
                        // A config without an "Emotions" key is logged with its full text and adds
                        // nothing.
                        EvravelDebug.Log("Unable load as emotions " + json);
                    }
                    break;
                }
            case "features":
                try
                {
                    string[] features = VisionHelper.ToObject<string[]>(textAsset.text);
                    // Replaces any earlier feature list.
                    data.CharacterData.Features = features;
                }
                catch (Exception e)
                {
                    EvravelDebug.LogError("读取features 出错.");
                    EvravelDebug.Exception(e);
                    EvravelDebug.Log(textAsset.text);
                }
                break;
            case "characterdataobject":
                try
                {
                    HandleAsCharDataJson(textAsset.text, data);
                }
                catch (Exception e)
                {
                    EvravelDebug.LogError("读取CharacterDataObject出错.");
                    EvravelDebug.Exception(e);
                    EvravelDebug.Log(textAsset.text);
                }
                break;
            case "animationinfos":
                try
                {
                    data.animationInfos = VisionHelper.ToObject<System.Collections.Generic.List<Evravel.Data.Character.AnimationStateInfo>>(textAsset.text);
                }
                catch (Exception e)
                {
                    EvravelDebug.LogError("读取animationInfos出错.");
                    EvravelDebug.Exception(e);
                    EvravelDebug.Log(textAsset.text);
                }
                break;
            default:
                EvravelDebug.Log("Unknow file " + textAsset.name + " cannot handle it. ");
                break;
        }
    }

    private void HandleAsCharDataJson(string json, ResourceContentCharacter source)
    {
        // Writes the same field VCAH_CharacterDataObject sets, so whichever of the two assets is
        // handled last wins.
        source.Character.m_data_obj = LitJson.JsonMapper.ToObject<CharacterDataObject>(json);
    }
}
