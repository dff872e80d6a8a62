namespace PeldaRel
{
    /// <summary>
    /// An object the editor selection can hold: told when it is selected or deselected, and
    /// deleted on the user's delete command.
    /// </summary>
    public interface ISelectableObject
    {
        void OnSelected();

        void OnDeselected();

        void DoDelete();
    }
}
