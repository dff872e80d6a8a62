/*
 * Pools UI items cloned from one prefab. GetT reuses a recycled item or clones a new one. Refresh
 * and ClearAlreadyDisplay call Recycle on displayed items and push them back onto the free stack.
 * GetT never adds to alreadyDisplay, so callers must add items there themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel;

[Serializable]
public abstract class UIPanelDataStruct<T> where T : MonoBehaviour, IObjectPoolObject
{
    public T prefab;
    public Stack<T> freeToUse = new Stack<T>();
    public List<T> alreadyDisplay = new List<T>();
    /// <summary>
    /// Refresh keeps the items for which this returns true. The default keeps every item, so
    /// Refresh reclaims nothing unless a subclass overrides it.
    /// </summary>
    protected virtual Func<T, bool> checkInVisibleMethod { get; } = (T obj) =>
    {
        return true;
    };

    public UIPanelDataStruct(T @ref)
    {
        prefab = @ref;
        freeToUse = new Stack<T>();
        alreadyDisplay = new List<T>();
    }

    public UIPanelDataStruct()
    {
        freeToUse = new Stack<T>();
        alreadyDisplay = new List<T>();
    }

    public List<T> Refresh()
    {
        List<T> tempDelete = new List<T>();
        List<T> checkInVisible = new List<T>();
        foreach (var t in alreadyDisplay)
        {
            if (checkInVisibleMethod(t) == false) tempDelete.Add(t);
            else checkInVisible.Add(t);
        }
        // Removal happens in this second pass because alreadyDisplay cannot be modified while the
        // foreach above is enumerating it.
        int count = tempDelete.Count;
        for (int i = 0; i < count; i++)
        {
            tempDelete[i].Recycle();
            freeToUse.Push(tempDelete[i]);
            alreadyDisplay.Remove(tempDelete[i]);
        }
        return checkInVisible;
    }

    public virtual T GetT()
    {
        if (freeToUse == null)
        {
            freeToUse = new Stack<T>();
        }

        T t;
        // Pop hands back the most recently recycled item first.
        if (freeToUse.Count > 0)
        {
            t = freeToUse.Pop();
        }
        else
        {
            t = instantiate();
        }
        t.Prepare();
        return t;
    }

    public void ClearAlreadyDisplay()
    {
        for (int i = 0; i < alreadyDisplay.Count; i++)
        {
            alreadyDisplay[i].Recycle();
            freeToUse.Push(alreadyDisplay[i]);
        }
        alreadyDisplay.Clear();
    }

    protected virtual T instantiate()
    {
        // The clone is parented under the prefab's own parent, so new items sit beside the
        // template in the hierarchy.
        return UnityEngine.Object.Instantiate<T>(prefab,prefab.transform.parent);
    }
}
