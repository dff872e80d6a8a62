using QualaDex.Logger;

namespace QualaDex
{
    /// <summary>
    /// The application: its name, log and start-up jobs. The last one made is reachable as
    /// lastInstance.
    /// </summary>
    public class QualaDexlication
    {
        public static QualaDexlication lastInstance { get; private set; }

        public ILoger Log { get; set; } = new NoLogLoger();

        public QualaDexlication()
        {
            lastInstance = this;
        }
    }
}
