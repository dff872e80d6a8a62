/*
 * Editor module that calls UserInputUtility.Run on every module update.
 */
using PeldaRel.Common;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    [UnityEngine.Scripting.Preserve]
    public class InputModule : EditorModule
    {
        public override void UpdateModule()
        {
            UserInputUtility.Run();
        }
    }
}
