using UnityGUIFramework.Core;
using UnityGUIFramework.UI;
using UnityEngine;
using UnityEngine.Video;
using PeldaRel.UI;
using UnityEngine.Playables;
using Evravel.Jsons;
using PeldaRel.Runtimes;
using static UnityEngine.Rendering.GPUSort;
using PeldaRel.Properties.Core;
using UnityGUIFramework.PeldaRel.UI.Setting;
using PeldaRelEditor.Editor;

namespace PeldaRel.UI.Setting
{
}
