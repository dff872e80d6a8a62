/*
 * Hotkey actions for delete, copy and paste, each returning a bool result.
 */
using UnityEngine;

public interface IHotkeyHandler
{
      bool Delete();
      bool Copy();
      bool Paste();
}
