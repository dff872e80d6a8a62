using QualaDex.Serializable;

namespace QualaDex
{
    public partial class QualaDexlication
    {
        /// <summary>
        /// The application's named setting assets (colour profiles, text presets, ...).
        /// </summary>
        public QualaDexSetting Setting { get; } = new QualaDexSetting();
    }
}
