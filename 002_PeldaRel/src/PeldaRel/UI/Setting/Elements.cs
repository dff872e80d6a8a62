using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using PeldaRel.UI.Setting.Candies;

namespace PeldaRel.UI.Setting
{
}
