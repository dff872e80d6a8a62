/*
 * Snapshots a dictionary of clip-range lists so two snapshots can be compared for change. Keys are
 * copied in enumeration order, and each list is reduced to one code by XOR-ing its count with its
 * items' start/end hashes. Equality checks count, then keys in order, then codes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PeldaRel.Timelines
{
internal struct DictionaryStatusCode
{
public int Count;
public string[] Keys;
public int[] ValueStatuses;
public DictionaryStatusCode(Dictionary<string, List<CharacterClipRange>> alldatas)
{
Count = alldatas.Count;
Keys = alldatas.Keys.ToArray();
ValueStatuses = alldatas.Values.Select(item => GetStatusCode(item)).ToArray();
}

private static int GetStatusCode(List<CharacterClipRange> lists)
{
if (lists == null)
{
return 0;
}
int count = lists.Count;
int[] array = lists.Select(item => GetHashCodeForItem(item)).ToArray();
int hash = 287763;
hash = hash ^ count ;
for (int i = 0, len = array.Length; i < len; i++)
{
// XOR ignores order, so reordered items give the same code, and two identical ranges cancel each
// other out.
hash = array[i] ^ hash;
}
return hash;
}
private static int GetHashCodeForItem(CharacterClipRange item)
{
if (item == null)
{
return (0);
}
return (item.start.GetHashCode() ^ item.end.GetHashCode());
}
public override int GetHashCode()
{
return base.GetHashCode();
}
public override bool Equals(object obj)
{
if (obj is DictionaryStatusCode d)
{
if (Count != d.Count)
{
return false;
}

if (!Keys.SequenceEqual(d.Keys))
{
return false;
}
return ValueStatuses.SequenceEqual(d.ValueStatuses);
}

return false;
}
}
}
