using UnityEngine;
using UnityEngine.Networking;
using PeldaRel;

/// <summary>
/// Empty behaviour; attaching it has no effect.
/// </summary>
public class EvravelAssetPanelLastOne : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
