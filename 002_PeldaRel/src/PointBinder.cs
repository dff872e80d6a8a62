/*
 * Plain holder grouping a point, a Vector3 callback and an offset.
 */
using System;
using UnityEngine;

internal class PointBinder {
	public Vector3 point;
	public Action<Vector3> changeCallback;
	public Vector3 hitPointOffset;
}
