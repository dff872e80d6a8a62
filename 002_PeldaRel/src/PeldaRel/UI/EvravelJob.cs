/*
 * Runs UI construction as a named sequence of coroutine steps. Each coroutine is wrapped in a
 * YieldableJob and then in a UIConstructionJobStep that carries a step name, and is appended to
 * UIConstructionJob's list. UIConstructionJob.ProcessingAsync walks that list in insertion order
 * and yields each step's coroutine. While it does so it updates JobName and Progress and logs when
 * each step finishes. UIPage gives pages empty virtual hooks for initialising, building and
 * unloading their UI.
 */
using QualaDex.Jobs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    interface IYieldableJob
    {
        public IEnumerator Coroutine { get; }

        public IEnumerator ProcessingAsync();
    }

    class YieldableJob : IYieldableJob
    {
        public IEnumerator Coroutine { get; }

        public YieldableJob(IEnumerator coroutine)
        {
            Coroutine = coroutine;
        }

        public IEnumerator ProcessingAsync()
        {
            // Hands the wrapped enumerator on as one yielded value, so whatever runs this
            // coroutine decides how the inner one is stepped.
            yield return Coroutine;
        }
    }

    class UIConstructionJobStep : Job
    {
        private IYieldableJob asyncJob;

        public UIConstructionJobStep(IYieldableJob job,string stepName)
        {
            JobName = stepName;
            asyncJob = job;
        }

        public IEnumerator ProcessingAsync()
        {
            yield return asyncJob.ProcessingAsync();
        }

        protected override void OnProcessing()
        {
            base.OnProcessing();
        }
    }

    class UIConstructionJob : Jobs<UIConstructionJobStep>
    {
        /// <summary>
        /// Convenience overload: a bare IEnumerator is wrapped in a YieldableJob and then goes
        /// through the same path as the overload below.
        /// </summary>
        public void AddStep(string stepName, IEnumerator job)
        {
            AddStep(stepName, new YieldableJob(job));
        }

        public void AddStep(string stepName, IYieldableJob job)
        {
            Add(new UIConstructionJobStep(job, stepName));
        }

        public IEnumerator ProcessingAsync()
        {
            Prepare();
            JobName = GroupName;

            // Kept as a float so curr / total divides fractionally. With 4 steps, Progress reads
            // 0.25, 0.5, 0.75 and 1 after each step; with no steps the loop is skipped and
            // Progress is left as it was.
            float total = jobs.Count;
            int curr = 0;
            for(int i = 0; i < total; ++i)
            {
                var job = jobs[curr++];
                job.Prepare();
                // While a step runs, JobName shows the group name plus the step name; it goes back
                // to the bare group name after the loop.
                JobName = GroupName + " - " + job.JobName;

                yield return job.ProcessingAsync();
                Progress = curr / total;

                EvravelDebug.Tips($"{JobName} finished.");
            }
            JobName = GroupName;
        }
    }

    /// <summary>
    /// UI界面
    /// </summary>
    public class UIPage:Ugui
    {
        internal virtual void Init() { }

        internal virtual void BuildUI() { }

        internal virtual void UnloadUI() { }
    }
}
