/*
 * Synchronous add, remove and update, plus predicate-based lookup, over a collection of fioContent
 * items.
 */
using System;

namespace CalraRio.FIO
{
    public interface fioManager<T> where T: fioContent
    {
        void Add(T obj);
        void Remove(T obj);
        T Find(Predicate<T> match);
        T[] FindAll(Predicate<T> match);
        void Update(T obj);
    }

}
