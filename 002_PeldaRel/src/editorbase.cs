/*
 * Defines keyboard shortcuts and a base class for editors that take keyboard input. Hotkey holds
 * up to two modifier keys plus a main key and can tell whether its modifiers are currently down.
 * editorbase keeps an active flag whose setter goes through SetActive or SetDeactive, so
 * subclasses get their activation hooks either way. Its key handlers are empty by default, and its
 * Delete, Copy and Paste log a warning and return false.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public struct Hotkey
{
    public KeyCode CMD;
    public KeyCode CMD2;
    public KeyCode Key;
    public Hotkey(KeyCode cMD, KeyCode key)
    {
        CMD = cMD;
        // A second modifier of 0 means there is none, which Ready checks for.
        CMD2 = 0;
        Key = key;
    }

    public Hotkey(KeyCode cMD, KeyCode cMD2, KeyCode key)
    {
        CMD = cMD;
        CMD2 = cMD2;
        Key = key;
    }

    public bool Ready()
    {
        // Only the modifier keys are polled here; Key itself is not read.
        if (CMD2 == 0)
            return UserInputUtility.Get(CMD);
        else
            return UserInputUtility.Get(CMD) && UserInputUtility.Get(CMD2);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // Two hotkeys are equal when all three key codes match.
        if (obj is Hotkey key)
        {
            if (key.CMD != this.CMD)
                return false;

            if (key.CMD2 != this.CMD2)
                return false;

            if (key.Key != this.Key)
                return false;

            return true;
        }
        return false;
    }
}
//editor 执行方法吧.
public class editorbase
{
    public virtual string EditorName { get; set; } = "EditorBase_UnNamed";

    private bool m_isActived;

    public bool isActived
    {
        get { return m_isActived; }
        set
        {
            // Assigning the property runs the full SetActive or SetDeactive path, including the
            // hooks, rather than just storing the flag.
            if (value == true)
                SetActive();
            else
                SetDeactive();
        }
    }

    public virtual List<Hotkey> InterestHotkey { get; set; } = new List<Hotkey>();
    public virtual List<KeyCode> InterestKeyCode { get; set; } = new List<KeyCode>();

    protected editorbase()
    {
        // Replaces the property's default name with "(auto) " plus the runtime type's full name,
        // so each subclass shows its own class name unless it sets EditorName later.
        var cls = this.GetType();
        this.EditorName = "(auto) " + cls.FullName;
    }

    public virtual int EditorIndex { get; set; }

    public virtual void Dispose()
    { }

    public virtual void SetActive()
    {
        m_isActived = true;
        onSetActived();
    }

    public virtual void SetDeactive()
    {
        m_isActived = false;
        onSetDeactived();
    }
    public virtual bool Delete()
    {
        EvravelDebug.LogWarning(EditorName + " 未实现 Delete");
        return false;
    }

    public virtual bool Copy()
    {
        EvravelDebug.LogWarning(EditorName + " 未实现 Copy");
        return false;
    }

    public virtual bool Paste()
    {
        EvravelDebug.LogWarning(EditorName + " 未实现 Paste");
        return false;
    }

    protected virtual void onSetActived()
    { }
    protected virtual void onSetDeactived()
    { }

    public virtual void ReceiveDown(KeyCode key)
    { }
    public virtual void ReceiveDown(Hotkey key)
    { }

    public virtual void ReceiveHold(KeyCode key)
    { }
    public virtual void ReceiveHold(Hotkey key)
    { }

    public virtual void ReceiveUp(KeyCode key)
    { }
    public virtual void ReceiveUp(Hotkey key)
    { }

    public virtual void Run()
    { }
}
