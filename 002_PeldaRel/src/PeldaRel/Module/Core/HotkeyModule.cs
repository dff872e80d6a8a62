/*
 * Module base that calls QuickExit on each update when Escape is pressed; the default QuickExit
 * only logs the module's name in green.
 */
using UnityEngine;

namespace PeldaRel.Module.Core
{
    public class HotkeyModule : EditorModule
    {
        public override void UpdateModule()
        {
            base.UpdateModule();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                QuickExit();
            }
        }

        protected virtual void QuickExit()
        {
            EvravelDebug.Log("快速退出【" + ModuleName + "】", "#0f0");
        }

    }
}
