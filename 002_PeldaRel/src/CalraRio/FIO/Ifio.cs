/*
 * Contract for content that can either save synchronously or start an asynchronous save.
 */
namespace CalraRio.FIO
{
    public interface Ifio
    {
        void Save();
        fioAsyncResult SaveAsync();
    }
}
