using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// Keys of the editor's own commands that have no menu entry.
    /// </summary>
    public static class Key
    {
        /// <summary> Pressed while the cursor is over the scene, logs what the cursor's ray hits. </summary>
        public static KeyCode Debug_Inspect_Command = KeyCode.F12;
    }
}
