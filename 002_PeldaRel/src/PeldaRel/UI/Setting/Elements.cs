using UnityEngine;
using UnityEngine.Networking;

namespace PeldaRel.UI.Setting
{
}
