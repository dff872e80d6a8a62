/*
 * Pooled object holding data of type T, a data index and a 2D location.
 */
using UnityEngine;

public interface IObjPoolObjectIndexable<T> : PeldaRel.IObjectPoolObject
{
    void SetData(T value);
    int DataIndex { get; set; }
    void UpdateLocation(Vector2 location);
}
