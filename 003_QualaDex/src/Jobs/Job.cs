/*
 * Base class for a unit of work: it tracks Status and Progress and calls virtual hooks that
 * subclasses override at each stage. The constructor runs Init, and Prepare, Processing, Skip and
 * Canceled then move the job between states without checking the current one. Processing records
 * any exception as Failure instead of throwing it. Processing, Skip and Canceled all end by
 * calling OnFinished.
 */
using QualaDex;
using QualaDex.Exceptions;
using System;

namespace QualaDex.Jobs
{
    public class Job
    {
        public string JobName { get; set; }
        public float Progress { get; protected set; }
        public JobStatus Status { get; private set; }

        public Job()
        {
            // OnInit is virtual, so a subclass override runs here before that subclass's own
            // constructor body.
            Init();
        }

        // 工作实例初始化
        protected void Init()
        {
            OnInit();
            this.Status = JobStatus.Init;
            this.Progress = 0;
        }

        // 工作实例前操作
        public void Prepare()
        {
            OnPrepare();
            this.Progress = 0;
            this.Status = JobStatus.Prepared;
        }

        // 工作实例工作
        public void Processing()
        {
            this.Status = JobStatus.Processing;
            try
            {
                OnProcessing();
                // Progress becomes 1 only on success; on failure it keeps whatever OnProcessing
                // set.
                this.Progress = 1;
                this.Status = JobStatus.Successed;
            }
            catch (QualaDex.Exceptions.EvravelException ex)
            {
                // A EvravelException goes to the built-in handler instead of the job center, and
                // marks Failure as any other exception does.
                QualaDex.Exceptions.ExceptionHandler.HandleBuildIn(ex);
                OnFailure();
                this.Status = JobStatus.Failure;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers see the failure only through Status.
                JobCenter.Exception(ex);
                OnFailure();
                this.Status = JobStatus.Failure;
            }

            // 完成
            OnFinished();
        }

        // 跳过工作
        public void Skip()
        {
            this.Status = JobStatus.Skipped;
            this.Progress = 1;
            // Unlike Canceled, a skip counts as complete, so Progress is set to 1.
            CancelAction();
            // 完成
            OnFinished();
        }

        // 取消工作
        public void Canceled()
        {
            this.Status = JobStatus.Cancel;
            CancelAction();
            // 完成
            OnFinished();
        }

        /// <summary>
        /// Skip and Canceled both run this before OnFinished.
        /// </summary>
        protected virtual void CancelAction()
        {
        }
        // 工作实例初始化
        protected virtual void OnInit()
        {
        }
        // 工作实例前操作
        protected virtual void OnPrepare()
        {
        }

        // 工作实例工作
        protected virtual void OnProcessing()
        {
        }

        // 工作实例工作失败
        protected virtual void OnFailure()
        {
        }
        // 工作实例完成
        protected virtual void OnFinished()
        {
        }
    }
}
