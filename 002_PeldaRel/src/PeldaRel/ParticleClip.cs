using System;

namespace PeldaRel
{
    /// <summary>
    /// A particle effect on the timeline: the effect file it instantiates, where it stands and how
    /// it plays.
    /// </summary>
    [Serializable]
    public class ParticleClip : ClipRange
    {
        public string ObjectPath;

        public string LinkedMD5;

        public string particleName;

        public TransformData transform;

        public float length;

        public float scale = 1;

        public bool Loop;

        public float startoffset;

        public string sceneId;

        public string userTips;
    }
}
