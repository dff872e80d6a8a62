using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// A scene-view navigation tool (orbit, pan, zoom, keys): it says when it may start, then runs
    /// Begin, Update each frame and End until it is finished.
    /// </summary>
    public interface IViewTool
    {
        bool isReadyStart();

        bool isFinished();

        void Begin(Transform vctmb);

        void Update(Transform vctmb);

        void End(Transform vctmb);
    }
}
