/*
 * Abstract base for scene effects. Subclasses supply the content type, the timeline clip and the
 * dependency list, while this class handles restoring and bounds.
 */
using System.Collections.Generic;
using UnityEngine;
namespace PeldaRel
{
    /// <summary>
    /// 特效模块
    /// </summary>
    public abstract class SFXBehaviour : SceneObjectMono
    {
        internal abstract string contentType { get; }

        internal abstract ParticleClip GetClip();
        public abstract List<string> ListDependence();

        protected override void onMarkAsDetroyed()
        {
        }
        protected override void onMarkAsRestore()
        {
            // The returned clip is discarded; the call runs for what the override does. The player
            // then re-seeks to the current time so the restored effect shows its state at that
            // moment.
            this.GetClip();
            Player.Seek(Player.Time.time);
        }

        public override Bounds ReComputeBounds()
        {
            var renders = this.GetComponentsInChildren<Renderer>();
            if (renders == null || renders.Length == 0)
            {
                // With no renderers the result is a unit cube centred half a unit up, so its base
                // sits at y = 0.
                return new Bounds(Vector3.up * 0.5f, Vector3.one);
            }
            // Starting from the first renderer's bounds, not an empty Bounds, keeps the world
            // origin out of the result.
            var bounds = renders[0].bounds;
            for (int i = 1; i < renders.Length; i++)
            {
                var item = renders[i];
                bounds.Encapsulate(item.bounds);
            }
            return bounds;
        }
    }
}
