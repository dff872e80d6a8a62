/*
 * Builds request URLs: each concrete request supplies an api segment and a parameter string, which
 * are joined onto Host with slashes.
 */
namespace Evravel.TTS.Data
{
    public abstract class Request
    {
        public abstract string url { get; }
    }

    public abstract class EvravelRequest : Request
    {
        public string Host { get; set; } = "https://task.animation-service.example";
        public abstract string api { get;  }
        protected abstract string GetParams();

        public override string url
        {
            get
            {
                // Example: Host "h", api "a" and params "p=1" give "h/a/p=1"; a Host ending in "/"
                // yields a double slash.
                return Host + "/" +api + "/" + GetParams();
            }
        }
    }
}
