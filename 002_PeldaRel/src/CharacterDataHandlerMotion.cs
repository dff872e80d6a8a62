/*
 * Builds a CharacterMotion from JSON in which every key is optional. Each of "motion", "speed",
 * "startoffset" and "loopAnimate" is copied only when present, so absent keys keep the
 * CharacterMotion defaults and an empty object yields a default motion.
 */
using LitJson;

[CustomDataHandler(targetType = typeof(CharacterMotion))]
public class CharacterDataHandlerMotion : CharacterDataTypeHandler<CharacterMotion>
{
    public override CharacterMotion Convert(LitJson.JsonData data)
    {
        CharacterMotion characterMotion = new CharacterMotion();
        if (data.Keys.Contains("motion"))
        {
            characterMotion.motion = (string)data["motion"];
        }
        if (data.Keys.Contains("speed"))
        {
            characterMotion.speed = CharacterDataTypeHandlerHelper.ConvertToNumer(data["speed"]);
        }
        if (data.Keys.Contains("startoffset"))
        {
            characterMotion.startoffset = CharacterDataTypeHandlerHelper.ConvertToNumer(data["startoffset"]);
        }
        if (data.Keys.Contains("loopAnimate"))
        {
            // loopAnimate is converted with true passed as defaultVal.
            characterMotion.loopAnimate = CharacterDataTypeHandlerHelper.ConvertToBool(data["loopAnimate"], defaultVal: true);
        }
        return characterMotion;
    }
}
