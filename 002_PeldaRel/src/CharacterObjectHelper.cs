/*
 * Shows and hides child objects of a character according to a CharacterOptions set. Both public
 * entry points resolve to the character's Transform. Every Hiden path is deactivated first and
 * every Shown path is activated after, so a path listed in both ends up visible.
 */
using UnityEngine;
using v3dCharacter.Character;

public static class CharacterObjectHelper
{
    public static void UpdateOptions(this CharacterBehaviour character, CharacterOptions charset)
    {
        UpdateOptions(character.transform, charset);

    }
    static void UpdateOptions (this Transform character ,CharacterOptions charset)
    {
        if (charset== null) return;
        foreach(string h in charset.Hiden)
        {
            tryHide(character,h);
        }
        foreach(string  s in charset.Shown)
        {
            tryShow (character,s);
        }
   }
    public static void UpdateOptions(this CharacterObject character,CharacterOptions charset)
    {
        UpdateOptions(character.Character.transform, charset);
    }
    static void tryHide(Transform transform,string hide)
    {
        UpdateChildVisible(transform, hide, false);
    }
    static void tryShow(Transform transform,string show)
    {
        UpdateChildVisible(transform, show, true);
     
    }
   /// <summary>
   /// Walks the '/'-separated path down from current, skipping the first segment, so
   /// "Body/Head/Hat" looks up Head under current, then Hat under Head; a missing segment stops the
   /// walk and nothing changes.
   /// </summary>
   public  static void UpdateChildVisible(this Transform current,string path,bool visible)
   {
        string[] path_list = path.Split(new char[] { '/' });
        for (int i = 1; i < path_list.Length; i++)
        {
            if (current)
                current = current.Find(path_list[i]);
        }
        if (current)
            current.gameObject.SetActive(visible);
    }
}
