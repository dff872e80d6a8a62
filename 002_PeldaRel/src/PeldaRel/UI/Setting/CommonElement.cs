using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI.ColorUI;
using UnityEngine.Events;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using PeldaRel.UI.Common;
using Color = UnityEngine.Color;
using FontStyle = PeldaRel.Datas.FontStyle;
using System.Xml.Schema;

namespace PeldaRel.UI.Setting
{
}
