/*
 * Builds a CharacterMotivate from JSON: a navigation type, a local flag and timed path keys.
 * "Type" may be an enum name or an integer, and "isLocal" is cast straight to bool. Each "Keys"
 * entry goes through tryConvert, which skips entries lacking "time". Nothing here catches
 * exceptions, so malformed input reaches the caller.
 */
using System;
using LitJson;

[CustomDataHandler(targetType = typeof(CharacterMotivate))]
public class CharacterDataHandlerMotivate : CharacterDataTypeHandler<CharacterMotivate>
{
    public override CharacterMotivate Convert(LitJson.JsonData data)
    {
        CharacterMotivate characterMotivate = new CharacterMotivate();
        LitJson.JsonData typeValue = data["Type"];
        // An unrecognised name falls back to NaviType.NaviPath. A value that is neither a string
        // nor an int leaves Type at its default.
        if (typeValue.IsString)
        {
            if (Enum.TryParse<NaviType>((string)typeValue, out NaviType result))
            {
                characterMotivate.Type = result;
            }
            else
            {
                characterMotivate.Type = NaviType.NaviPath;
            }
        }
        else if (typeValue.IsInt)
        {
            characterMotivate.Type = (NaviType)(int)typeValue;
        }
        characterMotivate.isLocal = (bool)data["isLocal"];
        LitJson.JsonData keys = data["Keys"];
        int count = keys.Count;
        if (count > 0)
        {
            int i = 0;
            while (i < count)
            {
                LitJson.JsonData dat = keys[i];
                if (tryConvert(dat, out var key))
                {
                    characterMotivate.Keys.Add(key);
                }
                // version is bumped once per entry, including skipped ones. Example: three
                // entries, one lacking "time", give two keys and raise version by three.
                characterMotivate.version++;
                i++;
            }
        }
        return characterMotivate;
    }

    private bool tryConvert(LitJson.JsonData dat, out RoleNaviPathKey key)
    {
        if (!dat.Keys.Contains("time"))
        {
            key = null;
            return false;
        }
        key = new RoleNaviPathKey();
        key.time = CharacterDataTypeHandlerHelper.ConvertToNumer(dat["time"]);
        key.position = CharacterDataTypeHandlerHelper.ConvertVector3(dat["position"]);
        key.rotation = CharacterDataTypeHandlerHelper.ConvertQuaternion(dat["rotation"]);
        return true;
    }
}
