/*
 * Wraps an AsyncProcessingPPTTask delegate as a named Job, whose ProcessingAsync yields whatever
 * the delegate returns for the given LoadPPTTask.
 */
using QualaDex.Jobs;

using System.Collections;
using PeldaRel.PowerPoint;

namespace PeldaRel.BuildBoard
{
    internal class PPTLoadWhilteBoardJobStep : Job
    {
        private AsyncProcessingPPTTask asyncJob;
        public PPTLoadWhilteBoardJobStep(AsyncProcessingPPTTask job, string stepName)
        {
            this.JobName = stepName;
            this.asyncJob = job;
        }
        public IEnumerator ProcessingAsync(LoadPPTTask args)
        {
            yield return asyncJob(args);
        }
    }
}
