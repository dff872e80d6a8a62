/*
 * A selectable dialog preview in a pooled list. SetDialog loads a sprite named from the dialog's
 * name through ResourceMgr, sizes it natively and centres it; when the Toggle on this GameObject
 * turns on, the registered callback receives the dialog name.
 */
using CalraRio;
using System;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;

public class HiePropertties_DialogsPrefabsClip : MonoBehaviour, IRecyclable
{

    [SerializeField]
    private Image previewImage;
    private CharacterDialog reference;

    private void Start()
    {
        this.GetComponent<Toggle>().onValueChanged.AddListener(dialogValueChanged);
    }
    private Action<string> callback;

    private void dialogValueChanged(bool isOn)
    {
        if (isOn)
        {
            callback?.Invoke(reference.name);
        }
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }
    public void OnInstantiate()
    {
        EvravelDebug.NotImplementedException();
    }

    internal void SetDialog(CharacterDialog dialog)
    {
        reference = dialog;
        var name = "_t_sp_dialog_" + dialog.name;
        var sprite = SingletonBehaviour<ResourceMgr>.Instance.Load<Sprite>(name);
        previewImage.sprite = sprite;
        previewImage.SetNativeSize();
        previewImage.rectTransform.anchoredPosition = Vector2.zero;
    }

    internal void SetDialogSelectCallback(Action<string> callback)
    {
        this.callback = callback;
    }

    /// <summary>
    /// Only switches the toggle on when the id matches the dialog's name; a change raises the
    /// toggle event and so the callback. It never turns a toggle off.
    /// </summary>
    internal void SetSelectedMatch(string dialogID)
    {
        if (string.Equals(dialogID, reference.name))
        {
            this.GetComponent<Toggle>().isOn = true;
        }
    }
}
