/*
 * Keeps the speech dialog shown above a character's head. DisplayDialog first hides the active
 * dialog when its dialogID differs from the incoming content. It then activates an instance with
 * the matching ID, or creates one from a built-in prefab looked up by name, and applies the text
 * and properties. Created instances are kept in dialogs and reused when their ID comes back. A
 * selection outline can be placed over the active dialog and removed through a registered
 * callback. The remaining setters place, scale and link the head anchor to its role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRel;
using static PeldaRelEditor;
using UnityEngine;
using LitJson;
using CalraRio;

public class CharacterHeadTrace : MonoBehaviour
{
    public DialogRoleText DialogCurrentActived => getCurrentActivedDialog();
    public CharacterBehaviour Role
    {
        get;
        private set;
    }

    private RectTransform m_Rect;
    public RectTransform CharacterHeadRT
    {
        get
        {
            return m_Rect;
        }
    }
    internal void SetRectTransform(RectTransform rectTransform)
    {
        m_Rect = rectTransform;
    }

    Vector2 dialogOffset;
    RectTransform selectionOutlineItem;
    List<DialogRoleText> dialogs = new List<DialogRoleText>();
    DialogRoleText CurrentActived;
    /// <summary>
    /// Built-in dialog prefabs keyed by prefab name, filled lazily on first use.
    /// </summary>
    Dictionary<string, CharacterDialog> builtInDialogPrefabs;

    internal void oninitFinished()
    {
        InitDialogPrefabs();
    }

    private void InitDialogPrefabs()
    {
        // Skips rebuilding once filled; an empty map is rebuilt on the next call.
        if (builtInDialogPrefabs != null && builtInDialogPrefabs.Count>0)
        {
            return;
        }


        builtInDialogPrefabs = new Dictionary<string, CharacterDialog>();
        var lib = Editor.Libraries.GetLibrary< BuiltInAssetRoleDialog>();
        lib.Index = -1;
        foreach (var assetItem in lib)
        {
            var refObj = assetItem as BuiltInAssetLibrary<CharacterDialog>.Reference;
            builtInDialogPrefabs.AddOrCover( refObj.Prefab.name, refObj.Prefab);
        }
    }
    DialogRoleText getCurrentActivedDialog()
    {
        return CurrentActived;
    }



    public DialogRoleText InstantiateDialogPrefab(GameObject prefab)
    {
        // Unity's bool check also rejects destroyed objects. The method logs and returns null.
        if(!prefab)
        {
            Debug.LogError("No such prefab.");
            return null;
        }
        DialogRoleText dialog=UnityEngine.Object.Instantiate<GameObject>( prefab, this.transform).GetComponent<DialogRoleText>();
        dialog.name = "role dialog";

        dialog.SetText("Hi Sam.");
        dialog.Rect.localRotation = Quaternion.identity;
        var roleSize = dialog.Rect.sizeDelta;
        // The initial anchored position is computed from the dialog's own size and kept in
        // dialogOffset.
        dialog.Rect.anchoredPosition = dialogOffset =VisionHelper.Multiple(roleSize, 0, 1.8f);
        return dialog;
    }







    internal void DisplayDialog(CharacterDialogContent content)
    {
        // Clearing must come first: a dialog with a different ID is hidden and nulled, so the
        // create step below replaces it.
        tryClearDialogIfIsNeeds(content);
        tryCreateDialogIfItsNeeds(content);

        // Text and properties are applied on every call, even when the active dialog is reused.
        CurrentActived.SetText(content.text);
        CurrentActived.UpdateProperties(content.data);
    }








    private void tryCreateDialogIfItsNeeds(CharacterDialogContent content)
    {
        if(CurrentActived==null)
        {
            CurrentActived = findMatchedDialog(content);
            // No instance exists for this ID yet, so one is instantiated from the prefab.
            if(!CurrentActived)
            {
                CurrentActived = createOrGenInstance(content);
            
            }
            CurrentActived.UpdateProperties(content.data);
            // Properties and the entry animation run only when a dialog becomes active, not on
            // every update.
            CurrentActived.beginAnimate(content);
        }
    }

    private void tryClearDialogIfIsNeeds(CharacterDialogContent content)
    {
        if (CurrentActived != null && shouldClearCurrentActivedDialog(content))
        {
            CurrentActived.beginInVisible();
            CurrentActived = null;
        }

    }

    private bool shouldClearCurrentActivedDialog(CharacterDialogContent content)
    {
        return !IsDialogContentMatch(content);
    }


    public void ChangeNewDialogStyle(CharacterDialogContent content)
    {
        Debug.LogError("ChangeNewDialogStyle");
        // The instance with this ID is destroyed and removed from dialogs, so the next display of
        // the ID instantiates a fresh one.
        var match = findMatchedDialog(content);
        if (match != null)
        {
            if(match==CurrentActived)
            {
                CurrentActived = null;
            }
            dialogs.Remove(match);
            DestroyImmediate(match.gameObject);
        }
        // Seeks the role again at the current player time after the instance is removed.
        Role.Seek(Player.Time.time);
    }
    #region 选中对话框等

    internal void SetDialogSelectState(bool state)
    {
        if(!CurrentActived)
        {
            return;
        }
        var template = PeldaRel.ResMgr.Load<GameObject>("Selectionoutline");
        var go = Instantiate(template, transform);
        Transform trans = go.transform;
        trans.localPosition = Vector3.one;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
        // Removes any previous outline before the new one is stored, so at most one is tracked.
        SetDialogSelectStateFalse();
        var selectionOutline = selectionOutlineItem = EvravelHelper.RawComponent<RectTransform>(go);



        var original = CurrentActived.Rect;
        trans.AlwaysSetLastSibling();

        // The outline follows the active dialog's RectTransform.
        VisionHelper.RectTransformAutoSync(selectionOutline, original);

        ExAsset.HiePropertyDrawer_DialogPresets.dialogPropertiesDisableCallback = SetDialogSelectStateFalse;
    }

    private void SetDialogSelectStateFalse()
    {
        if (selectionOutlineItem)
        {
            DestroyImmediate(selectionOutlineItem.gameObject);
            selectionOutlineItem = null;
        }
    }

    #endregion 选中对话框等










    private bool IsDialogContentMatch(CharacterDialogContent content)
    {
        if(CurrentActived==null)
        {
            // Having no active dialog counts as a mismatch; tryClearDialogIfIsNeeds already skips
            // that case.
            return false;
        }
        return string.Equals(CurrentActived.dialogID, content.DialogID);
    }
    DialogRoleText createOrGenInstance(CharacterDialogContent content)
    {
        InitDialogPrefabs();
        var dialogID = content.data.dialogID;
        // The indexer throws KeyNotFoundException if no built-in prefab has this name.
        var prefab= builtInDialogPrefabs[dialogID].gameObject;
        DialogRoleText dialog=InstantiateDialogPrefab(prefab);
        dialog.name = dialogID;
        dialog.onPointerClick.AddListener(dialogClicked);
        dialog.sourceContent = content;
        dialogs.Add(dialog);
        return dialog;
    }

    private void dialogClicked()
    {

    }

    public DialogRoleText findMatchedDialog(CharacterDialogContent content)
    {
        // Returns the first stored instance with the same ID, or null.
        return dialogs.Where(item => string.Equals(item.dialogID, content.DialogID)).FirstOrDefault();
    }

    internal void HideCanvas()
    {
        // The dialog plays its hide step but stays in dialogs, so findMatchedDialog can reuse it
        // later.
        CurrentActived?.beginInVisible();
        CurrentActived = null;
    }

    internal void SetScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }

    internal void SetRole(CharacterBehaviour role)
    {
        Role = role;
    }

    internal void SetLocalPosition(Vector3 val)
    {
        transform.localPosition = val;
    }
}
