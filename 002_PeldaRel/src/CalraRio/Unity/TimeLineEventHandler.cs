/*
 * Parameterless void delegate used by every timeline event in ITimeLineSystem.
 */
namespace CalraRio.Unity
{
    public delegate void TimeLineEventHandler();
}
