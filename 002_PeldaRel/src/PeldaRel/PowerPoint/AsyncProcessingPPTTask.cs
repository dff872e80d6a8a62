using System.Collections;

namespace PeldaRel.PowerPoint
{
    /// <summary>
    /// One step of a PowerPoint import, run as a coroutine over the task.
    /// </summary>
    public delegate IEnumerator AsyncProcessingPPTTask(LoadPPTTask task);
}
