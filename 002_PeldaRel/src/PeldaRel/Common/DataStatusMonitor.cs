/*
 * Builds DataMonitor instances from a value-producing Func<long> and a change callback. Every
 * overload ends in the three-argument Monitoring, which constructs the DataMonitor; the other
 * overloads only wrap the calculation. The GameObject overloads yield 0 while the holder is
 * destroyed or inactive in the hierarchy. The list overloads reduce a list to one long by mixing
 * the list's own hash with each element's hash through MixHashUtil.MixHash.
 */
using HinxCor.Security;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldaRel.Common
{
    public class DataStatusMonitor
    {
        public static DataMonitor Monitoring(Func<long> calculate, GameObject holder, Action onChangeCallback)
        {
            return new DataMonitor(() =>
            {
                // Unity's bool conversion on holder is false for a destroyed object as well as for
                // null, so calculate only runs for a live, active holder.
                if (holder && holder.gameObject.activeInHierarchy)
                {
                    return calculate();
                }
                return 0;
            }, onChangeCallback, "");
        }
        public static DataMonitor Monitoring(Func<long> calculate, Action onChangeCallback)
        {
            return Monitoring(calculate, onChangeCallback, "");
        }
        public static DataMonitor Monitoring(Func<long> calculate, Action onChangeCallback, string caller)
        {
            return new DataMonitor(calculate, onChangeCallback, caller);
        }
        public static DataMonitor Monitoring<T>(Func<List<T>> provider, GameObject holder, Action onChangeCallback)
        {
            return Monitoring(new Func<long>(()=>
            {
                if(!holder || !holder.activeInHierarchy)
                {
                    return 0;
                }
                List<T> poolInjectDatas = provider?.Invoke();
                if (poolInjectDatas == null  || poolInjectDatas.Count == 0)
                {
                    return 0;
                }
                // List<T> does not override GetHashCode, so the seed depends on the list instance:
                // returning a new list changes the result even when it holds the same elements.
                long item = poolInjectDatas.GetHashCode();
                foreach (var data in poolInjectDatas)
                {
                    item = MixHashUtil.MixHash(item, data.GetHashCode());
                }
                return item;
            }), onChangeCallback);
        }
        public static DataMonitor Monitoring<T>(Func<List<T>> provider, Action onChangeCallback)
        {
            return Monitoring(new Func<long>(() =>
            {
                List<T> poolInjectDatas = provider();
                if (poolInjectDatas == null || poolInjectDatas.Count == 0)
                {
                    return 0;
                }
                long item = poolInjectDatas.GetHashCode();
                foreach (var data in poolInjectDatas)
                {
                    // Null elements are skipped here and leave the mixed value unchanged.
                    if (data != null)
                    {
                        item = MixHashUtil.MixHash(item, data.GetHashCode());
                    }
                }
                return item;
            }), onChangeCallback);
        }
    }
}
