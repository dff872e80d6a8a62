/*
 * Callback signature taking a record plus old and new references, returning bool.
 */
namespace CalraRio.Unity
{
    public delegate bool EraseReferenceCallback(Record record, object oldRef, object newRef);
}
