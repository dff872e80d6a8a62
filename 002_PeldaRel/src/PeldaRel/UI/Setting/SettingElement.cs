using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static UnityEngine.Networking.UnityWebRequest;
using PeldaRel.Properties.Core;
using PeldaRel.UI.Common;
using PeldaRel.Datas;
using PeldaRel.UI.ColorUI;
using Color = UnityEngine.Color;

namespace PeldaRel.UI.Setting
{
}
