/*
 * Turns one JSON object into a CharacterDialogContent, and is registered through CustomDataHandler
 * for that type. "text" is always read. "IsDisplayDialogBox" and "BoundVoiceID" are read only when
 * present. "data" is expanded into a DialogRoleStylePreset through CharacterDataTypeHandlerHelper.
 * Any exception stops reading and is reported, and the partly filled object is still returned.
 */
using System;
using UnityEngine;

[CustomDataHandler(targetType = typeof(CharacterDialogContent))]
public class CharacterDataHandlerDialogContent : CharacterDataTypeHandler<CharacterDialogContent>
{
    public override CharacterDialogContent Convert(LitJson.JsonData data)
    {
        CharacterDialogContent characterDialogContent = new CharacterDialogContent();
        // Fields are read in order, so a failure at one key leaves every later field at its
        // default, and the caller never sees the exception.
        try
        {
            characterDialogContent.text = (string)data["text"];
            if (data.Keys.Contains("IsDisplayDialogBox"))
            {
                characterDialogContent.IsDisplayDialogBox = CharacterDataTypeHandlerHelper.ConvertToBool(data["IsDisplayDialogBox"], defaultVal: true);
            }
            LitJson.JsonData val = data["data"];
            // When the "data" value is null, no preset is created. Only the preset fields listed
            // here come from JSON; textAlign, fontSize, FontStyle and FontInfo keep the defaults
            // declared in DialogRoleStylePreset.
            if ((object)val != null)
            {
                characterDialogContent.data = new DialogRoleStylePreset
                {
                    dialogID = (string)val["dialogID"],
                    dialogMessage = CharacterDataTypeHandlerHelper.ConvertToString(val["dialogMessage"]),
                    fontColor = CharacterDataTypeHandlerHelper.ConvertColor(val["fontColor"]),
                    offset = CharacterDataTypeHandlerHelper.ConvertVector3(val["offset"]),
                    dialogColor = CharacterDataTypeHandlerHelper.ConvertColor(val["dialogColor"]),
                    dialogLocalScale = CharacterDataTypeHandlerHelper.ConvertToNumer(val["dialogLocalScale"]),
                    dialogAngle = CharacterDataTypeHandlerHelper.ConvertToNumer(val["dialogAngle"]),
                    dialogPos = CharacterDataTypeHandlerHelper.ConvertToNumer(val["dialogPos"]),
                    showDialogScript = CharacterDataTypeHandlerHelper.ConvertToString(val["showDialogScript"]),
                    hideDialogScript = CharacterDataTypeHandlerHelper.ConvertToString(val["hideDialogScript"])
                };
            }
            if (data.Keys.Contains("BoundVoiceID"))
            {
                // The number is cast to int, so a fractional value is truncated toward zero.
                characterDialogContent.BoundVoiceID = (int)CharacterDataTypeHandlerHelper.ConvertToNumer(data["BoundVoiceID"]);
            }
        }
        catch (Exception ex)
        {
            Program.HandleException(ex);
            EvravelDebug.LogError("读取对话框数据失败");
        }
        return characterDialogContent;
    }
}
