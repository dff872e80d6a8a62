/*
 * Progress and status of an async operation; the generic form also carries its fioContent result.
 */
using System;

namespace CalraRio.FIO
{
    public interface fioAsyncResult
    {
        float Progress { get; }
        string message { get; }
        int message_type { get;}
        bool finished { get; }
        bool hasError { get; }
    }
    public interface fioAsyncResult<T> : fioAsyncResult where T : fioContent
    {
        T obj { get; }
    }

}
