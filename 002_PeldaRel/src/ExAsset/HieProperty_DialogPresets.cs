/*
 * Carries a character behaviour and its dialog content, which the dialog preset drawer reads and
 * updates. Both references are fixed by the constructor.
 */
namespace ExAsset
{
    public class HieProperty_DialogPresets : Property<int>
    {
        CharacterBehaviour role;
        public CharacterBehaviour Role { get=>role; }
        public CharacterDialogContent Content { get; }

        public HieProperty_DialogPresets(CharacterBehaviour ctrl,CharacterDialogContent reference)
        {
            Content = reference;
            role = ctrl;
        }

        public override string PropertyType => "dialogpreset";
    }
}
