namespace v3dCharacter.Character
{
    /// <summary>
    /// One look of a character: child objects to hide and to show, each as a "root/child/..." path.
    /// </summary>
    public class CharacterOptions
    {
        public string[] Hiden = new string[0];
        public string[] Shown = new string[0];
    }
}
