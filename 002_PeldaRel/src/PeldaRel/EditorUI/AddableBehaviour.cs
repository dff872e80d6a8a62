namespace PeldaRel.EditorUI
{
    /// <summary>
    /// A timeline row that shows an add button at a free time; a click on it adds a clip there.
    /// </summary>
    public interface AddableBehaviour
    {
        float Time { get; }

        void AddButtonClick();
    }

    /// <summary>
    /// An addable row whose add button uses its own prefab and colour.
    /// </summary>
    public interface AddableCustom : AddableBehaviour
    {
        string CustomPrefab { get; }

        UnityEngine.Color CustomColor { get; }
    }
}
