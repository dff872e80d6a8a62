using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.Video;
using PeldaRel.UI;
using PeldaRel.Properties.Core;

namespace PeldaRel.UI.Setting
{
}
