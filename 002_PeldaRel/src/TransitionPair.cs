/*
 * Serializable pairing of a UI Graphic with its ColorBlock, with both fields exposed to Unity
 * serialization.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
internal struct TransitionPair
{
    [SerializeField]
    public Graphic graphic;
    [SerializeField]
    public ColorBlock colors;
}
