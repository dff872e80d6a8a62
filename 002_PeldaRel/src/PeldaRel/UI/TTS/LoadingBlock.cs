using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// 加载中组件
    /// </summary>
    [Alias(prefabName = "EditorUI/TTSUI/LoadingIcon")]
    public class LoadingBlock : UIElement
    {

    }
}
