using UnityGUIFramework.Core;
using UnityGUIFramework.UI;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using static UnityEngine.Networking.UnityWebRequest;
using PeldaRel.UI.Popup;
using Evravel.Jsons;
using Algorithm.Pool;
using PeldaRel.Properties.Core;
using PeldaRel.UI.Common;
using PeldaRel.Datas;
using PeldaRel.UI.ColorUI;
using Color = UnityEngine.Color;

namespace PeldaRel.UI.Setting
{
}
