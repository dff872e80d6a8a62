using UnityEngine;
using UnityEngine.UI;
using PeldaRel;
