// Stand-in for Unity's animation types (UnityEngine.AnimationModule, CoreModule, ParticleSystemModule):
// curves and gradients evaluate for real; an Animator holds its controller's clips and parameters
// and the values set on them; a particle system holds its modules' settings and a play state.
// Nothing is animated or simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// The same array is handed out and kept, so changing a key in it changes the curve;
        /// Unity's keys getter returns a copy.
        /// </summary>
        public Keyframe[] keys { get; set; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;

        /// <summary>Cubic Hermite between the keys around the time; clamped outside them.</summary>
        public float Evaluate(float time)
        {
            // Outside the keys this always clamps; Unity's curve has preWrapMode and postWrapMode,
            // which can also loop or ping-pong.
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            var last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                var a = keys[i]; var b = keys[i + 1];
                if (time > b.time) continue;
                var dt = b.time - a.time;
                if (dt <= 0) return b.value;
                var t = (time - a.time) / dt; var t2 = t * t; var t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return last.value;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Blends its colour and alpha keys linearly.</summary>
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        /// <summary>
        /// Keys are kept as given, in any number; Unity allows at most eight colour and eight alpha
        /// keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        static float Blend<T>(T[] keys, float time, Func<T, float> at, Func<T, float> value)
        {
            var sorted = keys.OrderBy(at).ToArray();
            if (time <= at(sorted[0])) return value(sorted[0]);
            for (int i = 0; i < sorted.Length - 1; i++)
                if (time <= at(sorted[i + 1]))
                {
                    var span = at(sorted[i + 1]) - at(sorted[i]);
                    return Mathf.Lerp(value(sorted[i]), value(sorted[i + 1]), span > 0 ? (time - at(sorted[i])) / span : 1f);
                }
            return value(sorted[sorted.Length - 1]);
        }
        public Color Evaluate(float time) => new Color(
            Blend(colorKeys, time, k => k.time, k => k.color.r), Blend(colorKeys, time, k => k.time, k => k.color.g),
            Blend(colorKeys, time, k => k.time, k => k.color.b), Blend(alphaKeys, time, k => k.time, k => k.alpha));
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    /// <summary>A motion's facts as its asset gives them.</summary>
    public class Motion : Object
    {
        public float averageDuration { get; set; }
        public float averageAngularSpeed { get; set; }
        public Vector3 averageSpeed { get; set; }
        public float apparentSpeed { get; set; }
        public bool isLooping { get; set; }
        public bool legacy { get; set; }
        public bool isHumanMotion { get; set; }
    }

    public sealed class AnimationClip : Motion
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public Bounds localBounds { get; set; }
        public bool humanMotion => isHumanMotion;
        public bool empty { get; set; } = true;
        public bool hasRootCurves { get; set; }
        public bool hasMotionCurves { get; set; }
        public bool hasMotionFloatCurves { get; set; }
        public bool hasGenericRootTransform { get; set; }
    }

    /// <summary>The legacy animation component: its clip and whether it plays; nothing is animated.</summary>
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true, as nothing plays; Unity turns it false when a non-looping clip
        /// ends.
        /// </summary>
        public bool Play() { isPlaying = clip != null; return isPlaying; }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public bool defaultBool { get; set; }
    }

    /// <summary>A controller: its clips, parameters and layers, as its asset gives them.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
        public string[] layers { get; set; } = { "Base Layer" };
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorControllerParameter[] parameters => runtimeAnimatorController?.parameters ?? new AnimatorControllerParameter[0];
        public int layerCount => runtimeAnimatorController?.layers.Length ?? 0;
        public string GetLayerName(int layerIndex) => runtimeAnimatorController.layers[layerIndex];
        /// <summary>The state last played or faded to.</summary>
        public string currentState { get; private set; }

        T Get<T>(string name, Func<AnimatorControllerParameter, T> fallback) =>
            m_Values.TryGetValue(name, out var v) ? (T)v : parameters.Where(p => p.name == name).Select(fallback).FirstOrDefault();
        /// <summary>
        /// Any name is stored; Unity warns and ignores names the controller lacks.
        /// </summary>
        public void SetBool(string name, bool value) => m_Values[name] = value;
        public bool GetBool(string name) => Get(name, p => p.defaultBool);
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public float GetFloat(string name) => Get(name, p => p.defaultFloat);
        /// <summary>
        /// The trigger stays set until ResetTrigger or Rebind; in Unity a transition that fires on
        /// it consumes it.
        /// </summary>
        public void SetTrigger(string name) => m_Values[name] = true;
        public void ResetTrigger(string name) => m_Values[name] = false;
        /// <summary>
        /// These only record the state name; layer, times and durations are ignored and no
        /// transition runs, unlike Unity.
        /// </summary>
        public void Play(string stateName) => currentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => currentState = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => currentState = stateName;
        public void Rebind() { m_Values.Clear(); currentState = null; }
        /// <summary>
        /// Does nothing; Unity's Animator.Update steps the state machine and pose by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>A particle system's settings and play state; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            /// <summary>
            /// Here constant and constantMax are separate values, so setting one leaves the other;
            /// in Unity both name the same maximum.
            /// </summary>
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMax = constant; }
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMax { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>
        /// Unity's Burst also has a count, cycles and an interval, and its EmissionModule can set
        /// bursts; here a burst holds only a time and bursts are only read.
        /// </summary>
        public struct Burst
        {
            public float time { get; set; }
        }

        internal readonly List<Burst> m_Bursts = new List<Burst>();
        internal MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        internal float m_SimulationSpeed = 1f, m_Duration = 5f;
        internal bool m_PlayOnAwake = true, m_Loop = true;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
            public float simulationSpeed { get => m_System.m_SimulationSpeed; set => m_System.m_SimulationSpeed = value; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public int burstCount => m_System.m_Bursts.Count;
            public Burst GetBurst(int index) => m_System.m_Bursts[index];
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        public void Play() => Play(true);
        public void Play(bool withChildren) { isPlaying = true; if (withChildren) foreach (var c in Children()) c.Play(false); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { isPlaying = false; if (withChildren) foreach (var c in Children()) c.Pause(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            isPlaying = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) time = 0;
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { time = 0; if (withChildren) foreach (var c in Children()) c.Clear(false); }
        /// <summary>Moves the time on (or to t when restart), as a simulation would; nothing is simulated.</summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            time = restart ? t : time + t;
            isPlaying = false;
            if (withChildren) foreach (var c in Children()) c.Simulate(t, false, restart, fixedTimeStep);
        }
        IEnumerable<ParticleSystem> Children() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
    }
}
