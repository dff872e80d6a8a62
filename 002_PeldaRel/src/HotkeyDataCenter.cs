/*
 * Implements IHotkeyHandler with Copy, Delete and Paste methods that each call an EvravelDebug
 * helper and return false, and exposes a public ActiveObject slot and a Finished callback.
 */
using System;
using UnityEngine;
using PeldaRel.Properties.Core;
public class HotkeyDataCenter : IHotkeyHandler
{
    public object ActiveObject;
    public Action<HotkeyCMD> Finished;

    public bool Copy()
    {
        EvravelDebug.NotImplementedException();
        return false;
    }

    public bool Delete()
    {
        EvravelDebug.NotImplementedException();
        return false;
    }

    public bool Paste()
    {
        EvravelDebug.NotImplementedException();
        return false;
    }

}
