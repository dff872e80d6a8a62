using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.Datas;
using PeldaRel.UI.ColorUI;
using FontStyle = PeldaRel.Datas.FontStyle;

namespace PeldaRel.UI.Setting
{

}
