/// <summary>
/// A concrete library of CharacterDialog assets, exposing its serialized name/asset pairs to the
/// generic lookup through references.
/// </summary>
[UnityEngine.CreateAssetMenu(menuName = "AssetLibs/--dialogs")]
public class BuiltInAssetRoleDialog : BuiltInAssetLibrary<CharacterDialog>
{
    [System.Serializable]
    class PrefabReference : Reference
    {

    }
    [UnityEngine.SerializeField]
    PrefabReference[] _references;

    protected override Reference[] references => _references;
}
