using TriLibCore;
using UnityEngine;
using UnityEngine.Networking;
using PeldaRel;
