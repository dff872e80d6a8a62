using TriLibCore;
using TriLibCore.General;
using UnityEngine;
using UnityEngine.Networking;
using PeldaRel;
