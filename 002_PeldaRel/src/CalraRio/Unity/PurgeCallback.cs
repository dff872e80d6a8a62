/*
 * Callback signature that takes a record and returns nothing.
 */
namespace CalraRio.Unity
{
    public delegate void PurgeCallback(Record record);
}
