/*
 * String property whose getter and setter read and write the given scene object's name directly,
 * so a rename takes effect immediately.
 */
namespace ExAsset
{
    public class HieProperty_ObjectTitle : Property<string>
    {
        SceneObjectMono reference;
        public HieProperty_ObjectTitle(SceneObjectMono obj)
        {
            reference = obj;
            Get = () => obj.name;
            Set = (_name) => obj.name = _name;
        }

        public override string PropertyType => "objectname";
    }
}
