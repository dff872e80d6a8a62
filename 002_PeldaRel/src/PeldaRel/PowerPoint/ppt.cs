/*
 * Holds the state and callbacks for one PowerPoint loading job and starts it. LoadPPTTask carries
 * the resolved arguments, a status whose changes are reported through OnStatusChanged, and
 * callbacks for progress, logging, completion, errors, cancellation and timeout. Start gives every
 * callback still unset an empty handler, then passes the task itself to
 * PowerPointResolved.StartUp. API_SECSSION is an internal record of request values and responses,
 * kept in each task's secssion field.
 */
using LitJson;
using Evravel.Plugins.PPT;
using Evravel.TTS.Data.Response;
using Evravel.UpLoad;
using System;
using System.Timers;
using PeldaRel.Module;
using Application = UnityEngine.Application;
using Task = System.Threading.Tasks.Task;

namespace PeldaRel.PowerPoint
{
    class API_SECSSION
    {
        internal string sid;
        internal string token;
        internal string ts;

        internal GetPolicyResponse policy;
        internal string task_id;
        internal OSSUploadResponse exit_response;
    }

#pragma warning disable
    /// <summary>
    /// 加载PPT过程中可能需要使用的一些回调，以及加载状态，和解析出来的文件路径。
    /// </summary>
    public class LoadPPTTask
    {
        private LoadStatus m_Status;

        public LoadStatus Status
        {
            get => m_Status;
            set
            {
                // The event fires only when the value actually changes, so setting the same status
                // twice raises it once. Handlers see the new value already stored in m_Status.
                if(m_Status != value)
                {
                    m_Status = value;
                    OnStatusChanged?.Invoke(value);
                }
            }
        }

        public PowerPointResolvedArgs Args { get; set; }

        public Action<LoadStatus> OnStatusChanged { get; set; }

        public Action<PowerPointResolvedArgs> OnResolved { get; set; }

        public Action<float> OnUploadProgress { get; set; }

        public Action<float> OnDownloadProgress { get; set; }

        public Action<float> OnConvertProgress { get; set; }

        public Action<string> OnLog { get; set; }

        public Action OnComplete { get; set; }

        public Action<string> OnError { get; set; }

        public Action OnCancelled { get; set; }

        public Action OnTimeout { get; set; }

        internal API_SECSSION secssion = new API_SECSSION();

        public LoadPPTTask()
        {
            // Args is created here so callers can fill fields such as ppt_file before calling
            // Start.
            Args = new PowerPointResolvedArgs();
        }

        public virtual void Start()
        {
            // The ??= assignments keep any callback set before Start and fill only the null ones
            // with empty handlers. The loader can then invoke every callback without null checks.
            OnStatusChanged ??= new Action<LoadStatus>((status) => { });
            OnResolved ??= new Action<PowerPointResolvedArgs>((args) => { });
            OnUploadProgress ??= new Action<float>((progress) => { });
            OnDownloadProgress ??= new Action<float>((progress) => { });
            OnConvertProgress ??= new Action<float>((progress) => { });
            OnLog ??= new Action<string>((log) => { });
            OnComplete ??=  new Action(() => { });
            OnError ??= new Action<string>((msg) => { });
            OnCancelled ??= new Action(() => { });
            OnTimeout ??= new Action(() => { });

            // This runs after the defaults are in place because StartUp receives the whole task,
            // callbacks included.
            PowerPointResolved.StartUp(this);
        }
    }
#pragma warning restore
}
