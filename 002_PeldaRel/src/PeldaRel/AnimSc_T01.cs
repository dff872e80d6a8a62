using System.Globalization;
using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// Entry clip of an animated 3D object: the object appears at the clip's start. The object's
    /// AnimateTransformAnimate shows and hides it from its entry and exit clips, so the clip has
    /// nothing of its own to play.
    /// </summary>
    public class AnimSc_T01_ActiveGameObject : I3DAnimationClip
    {
        public AnimateInfoClip AnimateClip { get; set; } = new AnimateInfoClip();

        public AnimateTransformAnimate Component { get; set; }

        public AnimSc_T01_ActiveGameObject(AnimateTransformAnimate component)
        {
            Component = component;
        }

        public void ReloadParameters()
        {
        }

        public void Prepare()
        {
        }

        public void QuitPlay()
        {
        }

        public void Seek(float time)
        {
        }
    }

    /// <summary>
    /// Exit clip of an animated 3D object: the object disappears at the clip's end (done by its
    /// AnimateTransformAnimate).
    /// </summary>
    public class AnimSc_T01_DeactiveGameObject : I3DAnimationClip
    {
        public AnimateInfoClip AnimateClip { get; set; } = new AnimateInfoClip();

        public AnimateTransformAnimate Component { get; set; }

        public AnimSc_T01_DeactiveGameObject(AnimateTransformAnimate component)
        {
            Component = component;
        }

        public void ReloadParameters()
        {
        }

        public void Prepare()
        {
        }

        public void QuitPlay()
        {
        }

        public void Seek(float time)
        {
        }
    }

    /// <summary>
    /// Emphasis clip that moves an animated 3D object: over the clip its offset goes from zero to
    /// the offset in the clip's parameters ("x", "y", "z"), and stays there after the clip.
    /// </summary>
    public class AnimSc_T01_MoveGameobjects : I3DAnimationClip
    {
        public AnimateInfoClip AnimateClip { get; set; } = new AnimateInfoClip();

        public AnimateTransformAnimate Component { get; set; }

        private Vector3 offset;

        public AnimSc_T01_MoveGameobjects(AnimateTransformAnimate component)
        {
            Component = component;
        }

        public void ReloadParameters()
        {
            var p = AnimateClip.Parameters;
            offset = Vector3.zero;
            if (p != null && p.Length >= 3)
            {
                offset = new Vector3(
                    float.Parse(p[0], CultureInfo.InvariantCulture),
                    float.Parse(p[1], CultureInfo.InvariantCulture),
                    float.Parse(p[2], CultureInfo.InvariantCulture));
            }
        }

        public void Prepare()
        {
        }

        public void QuitPlay()
        {
        }

        public void Seek(float time)
        {
            float start = AnimateClip.start;
            float end = AnimateClip.end;
            float t = end > start ? Mathf.Clamp01((time - start) / (end - start)) : (time >= start ? 1 : 0);
            Component.RelativePosition = offset * t;
        }
    }
}
