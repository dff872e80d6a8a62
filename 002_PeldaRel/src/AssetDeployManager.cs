/*
 * Builds character instances from prefabs and registers them with the editor's role center. Both
 * creation paths clone a prefab, register the clone to get its CharacterBehaviour, initialise role
 * modules from a VisionFileCharacter, set character data and call DoString. instantiateCharacter
 * starts from an empty file and applies options through SetOptions, then reparents under the
 * scene's Characters root. InstantiateRole instead parents the clone on creation and applies the
 * options' show/hide child paths itself before registering. Within each path the
 * register-then-initialise order is fixed.
 */
using System;
using UnityEngine;
using PeldaRel.UI;

using v3dCharacter.Character;

using static PeldaRelEditor;
using PeldaRel;
using Evravel.AnimizRest;

public class AssetDeployManager : RectMonoBehaviour
{

}
internal static class AssetDeployer
{
    internal static void OnCharacterCreateFinished(CharacterBehaviour role)
    {

    }
    /// <summary>
    /// Registers the clone and initialises it from a fresh empty VisionFileCharacter, so no saved
    /// file state is carried over; options are applied last through SetOptions.
    /// </summary>
    private static CharacterBehaviour instantiateCharacter(GameObject prefab, CharacterDataObject data, CharacterOptions charset)
    {
        GameObject g;
        var go = g = UnityEngine.Object.Instantiate<GameObject>(prefab);
        // Appends the clone's hash code so clones of one prefab get distinct names, for example
        // "Hero-12345".
        go.name = string.Format("{0}-{1}", prefab.name, go.GetHashCode());
        var vci = PeldaRelEditor.Editor.RoleCenter.Register(g);
        var file = VisionFileCharacter.CreateEmpty();
        vci.initRoleModules(file);
        vci.SetData(data);
        vci.DoString();
        vci.SetOptions(charset);
        var root = PeldaRelEditor.Editor.SceneRoot.Characters;
        // Unity's bool conversion is false for a missing or destroyed root, and the clone then
        // stays at the scene top level.
        if (root)
        {
            go.transform.SetParent(root);
        }
        return vci;
    }

    /// <summary>
    /// Adds to instantiateCharacter the source reference and default transform, then selects the
    /// new character and notifies the role center, in that order.
    /// </summary>
    internal static CharacterBehaviour CreateCharacter(ResourceContentCharacter source,CharacterOptions charSet, Vector3 position, Quaternion rotation, CharacterDataObject CharData, GameObject CharPrefab)
    {
        var vci = instantiateCharacter(CharPrefab, CharData, charSet);
        vci.TellReferenceData(source);
        vci.SetDefaultTransform(position, rotation);
        Editor.Select(vci);
        Editor.RoleCenter.onCreateCharacter(vci);
        return vci;
    }


    /// <summary>
    /// On a missing prefab both out values stay null and only an error is logged, so callers must
    /// check them.
    /// </summary>
    internal static void InstantiateRole(VisionFileCharacter file, ResourceContentCharacter role, out GameObject obj, out CharacterBehaviour ctrl)
    {
        obj = null;
        ctrl = null;
        var prefab = role.Character.Character;
        if (prefab == null)
        {
            EvravelDebug.LogError("角色的实体对象还没有生成,或者无法生成,无法实例化对象.");
            return;
        }
        CharacterOptions charset = file.GetActiveOption();
        obj = UnityEngine.Object.Instantiate<GameObject>(prefab, PeldaRelEditor.Editor.SceneRoot.Characters);
        // Visibility is set before registering, and hides run before shows, so a path listed in
        // both lists ends up active.
        SetPrefab(obj, charset);
        obj.transform.position = Vector3.zero;
        ctrl = PeldaRelEditor.Editor.RoleCenter.Register(obj);
        ctrl.initRoleModules(file);
        ctrl.SetData(role.Character.m_data_obj);
        ctrl.name = file.GetDisplayName();
        ctrl.DoString();
    }
    private static void SetPrefab(GameObject item, CharacterOptions charset)
    {
        foreach (var hide in charset.Hiden)
        {
            tryHide(item, hide);
        }
        foreach (var show in charset.Shown)
        {
            tryShow(item, show);
        }
    }
    /// <summary>
    /// The first path segment is skipped as the object itself, so "Body/Hat/Brim" finds "Hat" under
    /// item and then "Brim". A one-segment path toggles item itself. A missing middle segment logs
    /// a warning; a missing last segment changes nothing.
    /// </summary>
    private static void setPrefab(GameObject item, string path, bool show)
    {
        var dir = path.Split('/');
        var trans = item?.transform;
        for (int i = 1; i < dir.Length; i++)
        {
            if (trans)
            {
                trans = trans.Find(dir[i]);
            }
            else
            {
                UnityEngine.Debug.LogWarning("can not seek " + path);
                return;
            }
        }
        if (trans)
        {
            trans.gameObject.SetActive(show);
        }
    }

    private static void tryHide(GameObject item, string hide)
    {
        setPrefab(item, hide, false);
    }
    private static void tryShow(GameObject item, string show)
    {
        setPrefab(item, show, true);
    }

}
