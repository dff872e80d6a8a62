using UnityEngine;

namespace v3dCharacter.Character
{
    /// <summary>
    /// A character's data asset: its name, the descriptions of its looks with one option set each,
    /// and its base motion.
    /// </summary>
    public class CharacterDataObject : ScriptableObject
    {
        public string Name;
        public string[] CharacterDesciptions;
        public CharacterOptions[] CharacterSelections;
        public string baseMotions;
    }
}
