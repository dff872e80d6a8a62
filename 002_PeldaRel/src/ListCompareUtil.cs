/*
 * Splits two lists into removed and added items. CompareListsForDuplicatesAndNew compares items by
 * their own equality through HashSet, while CompareList4DuplicateAndNew returns two empty lists
 * whatever its input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRel.Timelines;

public static class ListCompareUtil
{
    public static List<T>[] CompareList4DuplicateAndNew<T>(List<T> newItems, List<T> oldItems)
    {
       return new List<T>[] { new List<T>(), new List<T>() };
    }

    //比较新旧两个形参列表 返回旧列表中不再存在的item和新增的item
    public static HashSet<T>[] CompareListsForDuplicatesAndNew<T>(this List<T> newItems, List<T> oldItems) where T:StateCodeObject
    {
        EvravelDebug.TODO("更新接口, 使用getStateCode替代HashSet");

        // HashSet用于更快地进行集合操作
        HashSet<T>[] valuePairs = new HashSet<T>[2];
        HashSet<T> dup = valuePairs[0] = new HashSet<T>(oldItems);
        HashSet<T> nw = valuePairs[1] = new HashSet<T>();

        // 在newItems中找到未在oldItems中出现过的元素，并存入nw
        foreach(T item in newItems)
        {
            if (!dup.Contains(item))
                nw.Add(item);

        }
       
        // 从oldItems中移除掉在newItems中出现过的元素
        dup.ExceptWith(newItems);

        // Index 0 holds old items absent from new and index 1 new items absent from old: old {a,
        // b} with new {b, c} gives [{a}, {c}].
        return valuePairs;
    }
}
