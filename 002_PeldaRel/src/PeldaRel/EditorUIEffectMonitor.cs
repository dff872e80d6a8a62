/*
 * Each frame, checks the assigned post-process volume; if the volume exists but has no profile, it
 * deactivates this GameObject, which stops further checks, and logs an error.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    public class EditorUIEffectMonitor : MonoBehaviour
    {
        internal PostProcessProfile outlineProfile;
        internal PostProcessVolume  ppv;

        void Update()
        {
            if (ppv && ppv.profile == null)
            {
                gameObject.SetActive(false);
                EvravelDebug.LogError("似乎,编辑器视觉效果配置是空的, ppv = null, 终结");

            }
        }
    }
}
