using System.Collections.Generic;
using QualaDex.Core;
using QualaDex.Logger;

namespace QualaDex
{
    /// <summary>
    /// The application: its name, log and start-up jobs. The last one made is reachable as
    /// lastInstance.
    /// </summary>
    public partial class QualaDexlication
    {
        public static QualaDexlication lastInstance { get; private set; }

        public ILoger Log { get; set; } = new NoLogLoger();

        public string ApplicationName { get; set; }
        public string ApplicationName_CH { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// The jobs Init runs, in the order they were added.
        /// </summary>
        public ApplicationJobs InitialJobs { get; } = new ApplicationJobs("InitialJobs");

        readonly Dictionary<string, ApplicationInvokeEvent> exposedEvents = new Dictionary<string, ApplicationInvokeEvent>();

        public QualaDexlication()
        {
            lastInstance = this;
        }

        /// <summary>
        /// Runs the initial jobs one after the other on the calling (main) thread. A job that
        /// fails does not stop the ones after it.
        /// </summary>
        public void Init()
        {
            InitialJobs.Prepare();
            InitialJobs.Processing();
            Log.Log($"[{ApplicationName}] {InitialJobs.GroupName} finished");
        }

        /// <summary>
        /// The application's run on its own thread: it only reports that the application runs and
        /// returns; everything that touches the engine stays on the main thread.
        /// </summary>
        public void Run()
        {
            Log.Log($"[{ApplicationName}] {ApplicationName_CH} {Version} running");
        }

        /// <summary>
        /// Makes the handler callable by name through Invoke. A name already exposed keeps its
        /// first handler unless replace is true.
        /// </summary>
        public void ExposeEvent(ApplicationInvokeEvent handler, string name, bool replace = true)
        {
            if (exposedEvents.ContainsKey(name) && !replace)
            {
                Log.Warning($"event '{name}' is already exposed");
                return;
            }
            exposedEvents[name] = handler;
        }

        /// <summary>
        /// Runs the handler exposed under the name; an unknown name is logged as an error.
        /// </summary>
        public void Invoke(string name)
        {
            if (exposedEvents.TryGetValue(name, out var handler))
                handler();
            else
                Log.Error($"no event exposed as '{name}'");
        }
    }
}
