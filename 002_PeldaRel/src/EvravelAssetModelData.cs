/*
 * Callback type receiving the array of Unity objects that became unselected.
 */
using System;

public delegate void RuntimeSelectionChanged(UnityEngine.Object[] unselectedObjects);
