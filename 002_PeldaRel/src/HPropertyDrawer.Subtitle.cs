/*
 * Declares HieProperties_Subtitle as an empty subclass of CalraRio.PropertyDrawer, adding no
 * members.
 */
using CalraRio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HieProperties_Subtitle : CalraRio.PropertyDrawer
{

}
