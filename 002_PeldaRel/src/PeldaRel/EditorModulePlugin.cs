using Sirenix.Utilities;
using UnityEngine;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    // 此类暂时留空, 是扩展性考虑
    public abstract class EditorModulePlugin : EditorModule
    {

    }
}
