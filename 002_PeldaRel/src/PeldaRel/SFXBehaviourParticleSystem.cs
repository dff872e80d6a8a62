/*
 * Drives a particle effect on the timeline by simulating its particle systems to the playback time
 * instead of letting them play freely. SetReference must run before the first Clip access or Seek.
 * It fills particles, which sfxInit measures for the clip length, and main, which Seek simulates.
 * The clip is built lazily on first access from the current playback time and from SourceContent,
 * so SetClip must also have run by then. GetConfigFile and OnSaveFlush keep a ParticleConfigFile
 * in step with the clip for saving. Restore and destroy add this effect to, and remove it from,
 * the editor's effect module.
 */
using System.Collections.Generic;
using LitJson;
using QualaDex;
using Vision.MovieDirector;
using UnityEngine;
using PeldaRel.Common;
using PeldaRel.Timelines;

namespace PeldaRel
{
    /// <summary>
    /// 粒子动画控制器
    /// </summary>
    public class SFXBehaviourParticleSystem : SFXBehaviour, StateCodeObject
    {
        internal const string type = "ParticleSystem";

        private ParticleConfigFile referenceFile;

        private GameObject particleObject;

        internal ParticleSystem main;

        internal ParticleSystem[] particles;

        internal ParticleClip m_Clip;
        /// <summary>
        /// The first read builds the clip through sfxInit, which stamps it with the playback time
        /// of that moment.
        /// </summary>
        internal ParticleClip Clip
        {
            get
            {
                if (m_Clip == null)
                {
                    sfxInit();
                }
                return m_Clip;
            }
        }
        internal override string contentType => type;

        public ResourceContentParticle SourceContent { get; private set; }

        internal override VisionFile GetConfigFile()
        {
            if (referenceFile == null)
            {
                referenceFile = new ParticleConfigFile(this);
            }
            return referenceFile;
        }

        internal void SetConfigFile(ParticleConfigFile file)
        {
            referenceFile = file;
        }

        internal override ParticleClip GetClip()
        {
            // Refreshes the clip's stored transform from this object on every request.
            Clip.transform = TransformData.FromTransform(transform);
            return Clip;
        }

        public override List<string> ListDependence()
        {
            return new List<string>() { SourceContent.Source };
        }

        internal void SetReference(GameObject child)
        {
            this.particleObject = child;
            // particles covers every ParticleSystem under this object, while main is the one on
            // child.
            this.particles = GetComponentsInChildren<ParticleSystem>();
            this.main = child.GetComponent<ParticleSystem>();
            // MainModule is a struct view whose setters write through to the system, so changing
            // the local copy takes effect.
            var main = this.main.main;
            main.playOnAwake = false;
            // Stopped and cleared so nothing shows until Seek simulates a time.
            this.main.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            this.main.Clear();
        }

        internal void UpdateProperties(ParticleClip item)
        {
            Clip.start = item.start;
            Clip.length = item.length;
            Clip.end = item.end;
            Clip.scale = item.scale;
            Clip.particleName = item.particleName;
            Clip.sceneId = item.sceneId;
            Clip.Loop = item.Loop;
            Clip.userTips = item.userTips;
            Clip.startoffset = item.startoffset;
            // The scene object is renamed to match the clip's particle name.
            name = item.particleName;
        }

        internal void sfxInit()
        {
            print("sfx init has already gen new obj ");
            m_Clip = GenNewClip();
            Clip.ObjectPath = this.GetParticlePath();
            // The clip starts at the current playback time and lasts the measured length: created
            // at 3.0 s with a length of 2.5 s, it ends at 5.5 s.
            Clip.start = Player.Time.time;
            Clip.length = GetMaxIn(particles);
            Clip.end = Clip.start + Clip.length;
            // The hash is looked up from the source path set just above.
            Clip.LinkedMD5 = AssetDatabase.CurrentScene.CheckMD5ForFile(Clip.ObjectPath);
            CanTransform = false;
            CanInspect = false;

            CoroutineProcessor.Begin(ClearChildColliders, 0.2f);
        }

        private void ClearChildColliders()
        {
        }

        protected override void onMarkAsDetroyed()
        {
            base.onMarkAsDetroyed();
            PeldaRelEditor.Editor.FxModule.RemoveFx(this);
        }

        protected override void onMarkAsRestore()
        {
            base.onMarkAsRestore();
            PeldaRelEditor.Editor.FxModule.AddFx(this);
        }

        internal void SetClip(ResourceContentParticle content)
        {
            this.SourceContent = content;
        }

        private string GetParticlePath()
        {
            return this.SourceContent.Source;
        }

        internal void Clear()
        {
            if (this.particles != null)
            {
                for (var i = 0; i < this.particles.Length; i++)
                {
                    var item = this.particles[i];
                    item.Clear();
                }
            }
        }

        internal void Seek(float time)
        {
            if (this.MarkAsDestroyed)
            {
                return;
            }
            // Before the clip's start nothing is simulated, so the systems keep whatever state
            // they had.
            if (time < Clip.start)
            {
                return;
            }
            // Time into the clip is wrapped by repeated subtraction: with start 2, length 3 and
            // time 10, layer goes 8 → 5 → 2. The length > 0 guard stops an endless loop on a
            // zero-length clip. A value exactly equal to length is not wrapped.
            var layer = time - Clip.start;
            while (Clip.length > 0 && layer > Clip.length)
            {
                layer -= Clip.length;
            }
            if (!main.isPlaying)
            {
                main.Play();
            }

            // With restart true, each call rewinds and re-simulates children from zero up to
            // layer, so the effect can jump to any time in either direction.
            main.Simulate(layer, true, true, true);
        }

        public override void OnSaveFlush()
        {
            // The if has no braces, so only GetConfigFile is conditional; Renew always runs.
            if (referenceFile == null)

                GetConfigFile();
            referenceFile.Renew(this);
        }

        /// <summary>
        /// Estimates the clip length as the largest value, across systems, of the latest burst time
        /// plus the maximum start lifetime. Systems without bursts count from 0. Example: bursts at
        /// 0.5 and 1.2 with a constant lifetime of 2 give 3.2. An empty array gives 0.
        /// </summary>
        private float GetMaxIn(ParticleSystem[] patss)
        {
            float len = 0;
            foreach (var _pas in patss)
            {
                var burstEndTime = float.NegativeInfinity;

                var burstCount = _pas.emission.burstCount;

                if (burstCount == 0)
                {
                    burstEndTime = 0;
                }
                else
                {
                    for (var i = 0; i < burstCount; i++)
                    {
                        var burst = _pas.emission.GetBurst(i);
                        burstEndTime = burstEndTime > burst.time ? burstEndTime : burst.time;
                    }
                }
                var main = _pas.main;
                var miscurve = main.startLifetime;
                float life = 0;
                switch (miscurve.mode)
                {
                    case ParticleSystemCurveMode.Constant:
                        life = miscurve.constant;
                        break;
                    case ParticleSystemCurveMode.Curve:
                    case ParticleSystemCurveMode.TwoCurves:
                    case ParticleSystemCurveMode.TwoConstants:
                        life = miscurve.constantMax;
                        break;
                }
                life += burstEndTime;
                len = len > life ? len : life;
            }
            return len;
        }

        private ParticleClip GenNewClip()
        {
            // Assigns m_Clip as well as returning it.
            return m_Clip = new ParticleClip();
        }

        public int GetStateCode()
        {
            EvravelDebug.TipsError("特效内容需要个状态码, 但是没有一个合适的状态码");
            return 0;
        }
    }
}
