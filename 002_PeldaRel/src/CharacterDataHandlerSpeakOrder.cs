/*
 * Registered for CharacterSpeakOrder, but ignores the JSON and always returns a new default
 * instance.
 */
using LitJson;

[CustomDataHandler(targetType = typeof(CharacterSpeakOrder))]
public class CharacterDataHandlerSpeakOrder : CharacterDataTypeHandler<CharacterSpeakOrder>
{
    public override CharacterSpeakOrder Convert(LitJson.JsonData data)
    {
        return new CharacterSpeakOrder();
    }
}
