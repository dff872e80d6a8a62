using UnityGUIFramework.Core;
using UnityGUIFramework.UI;
using UnityEngine;
using UnityEngine.Video;
using PeldaRel.UI;
using PeldaRel.Properties.Core;
using PeldaRelEditor.Editor;

namespace PeldaRel.UI.Setting
{
}
