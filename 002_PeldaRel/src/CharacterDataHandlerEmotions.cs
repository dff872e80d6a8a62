/*
 * Builds a CharacterEmotion from JSON. "emotion", "start" and "end" are read outside any try, so a
 * failure on them reaches the caller, while "ObjectID" is optional.
 */
using LitJson;

[CustomDataHandler(targetType = typeof(CharacterEmotion))]
public class CharacterDataHandlerEmotions : CharacterDataTypeHandler<CharacterEmotion>
{
    public override CharacterEmotion Convert(LitJson.JsonData data)
    {
        CharacterEmotion characterEmotion = new CharacterEmotion
        {
            emotion = CharacterDataTypeHandlerHelper.ConvertToString(data["emotion"]),
            start = CharacterDataTypeHandlerHelper.ConvertToNumer(data["start"]),
            end = CharacterDataTypeHandlerHelper.ConvertToNumer(data["end"])
        };
        // A missing or non-integer ObjectID is swallowed and leaves the field at its default.
        try
        {
            characterEmotion.ObjectID = (int)data["ObjectID"];
        }
        catch
        {
        }
        return characterEmotion;
    }
}
