/*
 * Async counterpart of fioManager; FindAll alone returns the non-generic result and hands its
 * matches back through an out array.
 */
using System;

namespace CalraRio.FIO
{
    public interface fioManagerAsync<T> where T : fioContent
    {
        fioAsyncResult<T> AsyncAdd(T obj);
        fioAsyncResult<T> AsyncRemove(T obj);
        fioAsyncResult<T> AsyncFind(Predicate<T> match);
        fioAsyncResult FindAll(Predicate<T> match,out T[] result);
        fioAsyncResult<T> AsyncUpdate(T obj);
    }
}
