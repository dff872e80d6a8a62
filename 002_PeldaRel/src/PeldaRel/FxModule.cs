/*
 * Manages particle effects in the editor: it restores them from saved clip data, creates their
 * scene objects, gives each one its own timeline track and drives their playback. Restoring runs
 * as coroutines. Clips are deduplicated by a hash of start, end, LinkedMD5 and position. Each clip
 * is then resolved to a source file, built by ParticleManager.CreateParticle, configured and
 * passed to AddFx. AddFx and RemoveFx keep sfxBehaviours, the guid-keyed timelines dictionary and
 * the editor's TimelineSystem.Timelines in step. PlayerCall reads ParticleManager.particles
 * through PeldaRelEditor.Editor.FxModule, so the module must be reachable there before playback is
 * prepared or seeked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Vision;
using Vision.MovieDirector;

using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.Timelines;

using Object = UnityEngine.Object;

using Rect = UnityEngine.Rect;

namespace PeldaRel
{
    public class FxModule : EditorModule
    {
        public ParticleManager ParticleManager;
        /// <summary>
        /// Hidden clip-view template, created on first use by GetTimelineClipPrefab and handed to
        /// every particle track.
        /// </summary>
        private TimelineParticleClipUI prefab;

        public FxModule()
        {
            // Building the manager also passes a new PlayerCall to Player.RegisterObject.
            ParticleManager = new ParticleManager();
        }

        /// <summary>
        /// Effects added through AddFx; the Contains check below uses it to give each effect one
        /// track, and CollectParticles reads it when saving.
        /// </summary>
        private List<SFXBehaviour> sfxBehaviours = new List<SFXBehaviour>();

        internal void AddFx(SFXBehaviourParticleSystem xfs)
        {
            var clip = xfs.Clip;
            // The flush runs even for an effect that is already registered; only the first AddFx
            // call for an effect creates a track.
            xfs.OnSaveFlush();
            if (!sfxBehaviours.Contains(xfs))
            {
                sfxBehaviours.Add(xfs);
                var tps = new TimelineParticleSystem(xfs);
                // Keyed by the effect's guid; RemoveFx finds the track again through the same key.
                this.timelines.AddOrCover(xfs.guid, tps);
                PeldaRelEditor.Editor.TimelineSystem.Timelines.Add(tps);
            }
        }

        private Dictionary<string, TimelineParticleSystem> timelines = new Dictionary<string, TimelineParticleSystem>();

        internal void RemoveFx(SFXBehaviourParticleSystem xfs)
        {
            // sfxBehaviours is updated first; for a guid that was never added, the dictionary
            // indexer on the next line throws KeyNotFoundException before the timeline list is
            // touched.
            sfxBehaviours.Remove(xfs);
            var t = this.timelines[xfs.guid];
            this.timelines.Remove(xfs.guid);
            PeldaRelEditor.Editor.TimelineSystem.Timelines.Remove(t);
        }

        public void RestoreFxs()
        {
        }



        /// <summary>
        /// Restores the file's single clip and passes the file along, so the created effect also
        /// gets SetConfigFile.
        /// </summary>
        internal void RestoreFxs(ParticleConfigFile file)
        {
            var particles = file.particleClip;
            CoroutineProcessor.Begin(RestoreASingleParticleClip(particles, file), "恢复特效内容中");
        }

        internal void RestoreFxs(ParticleClip[] particles)
        {
            if (particles == null || particles.Length == 0) return;
            var dist = new Dictionary<string, ParticleClip>();
            foreach (var item in particles)
            {
                // The key nests MixHash over start and end, then LinkedMD5, then position; two
                // clips that match in all four give the same key.
                var fileName = MixHashUtil.MixHash(MixHashUtil.MixHash(MixHashUtil.MixHash(item.start, item.end), item.LinkedMD5), item.transform.Position).ToString();
                // The first clip with a given key is kept, and each later clip with that key only
                // logs an error and is dropped.
                if (!dist.ContainsKey(fileName)) { dist.Add(fileName, item); } else { EvravelDebug.TipsError("这应该是一个重复的项目"); };
            }
            particles = dist.Values.ToArray();

            CoroutineProcessor.Begin(RestoreFxsAsync(particles));

        }

        private IEnumerator RestoreFxsAsync(ParticleClip[] particles)
        {
            if (particles == null || particles.Length == 0) { EvravelDebug.LogError("特效内容列表为空, 不能进行实例化"); yield break; };
            EvravelDebug.Tips($"开始实例化特效内容,数量{particles.Length}");
            // current is a float, so current / length is not integer division. The label reads
            // current before the increment and the fraction reads it after: with 3 clips, the
            // first step shows "(0/3)" at 0.33 and the last shows "(2/3)" at 1.0.
            float current = 0;
            var length = particles.Length;
            foreach (var item in particles)
            {
                PeldaRelEditor.Editor.Utility.DisplayProgressBar($"导入特效中({current++}/{length})", item.particleName, (current / length));
                yield return RestoreASingleParticleClip(item);
            }
            // The bar is cleared only after every clip has been handed back to the runner.
            PeldaRelEditor.Editor.Utility.ClearProgressBar();
        }

        /// <summary>
        /// Finds the source file from ObjectPath, or from the scene link for LinkedMD5 when that
        /// path is empty or missing. If both fail, it logs an error and skips the clip.
        /// </summary>
        private IEnumerator RestoreASingleParticleClip(ParticleClip item, ParticleConfigFile file = null)
        {
            if (item == null) { EvravelDebug.LogError("NULL REFERENCE. ParticleClip"); yield break; }
            var fp = item.ObjectPath; ;
            if (string.IsNullOrEmpty(fp) || !System.IO.File.Exists(fp))
            {
                fp = Common.AssetDatabase.CurrentScene.GetLink(item.LinkedMD5)?.originFileName;
            }
            if (string.IsNullOrEmpty(fp) || !System.IO.File.Exists(fp)) { EvravelDebug.LogError("Unable to create load or instance an particle obj , source not exist :" + item?.ToJson()); yield break; }
            // The bundle content is built from the path this returns, not from fp directly.
            Common.AssetDatabase.CurrentScene.tryGetResource(fp, out var mod, out var path);

            var content = new ResourceContentParticleLocalBundle(path, item.particleName);
            // A prefab without a ParticleSystem is only logged; the effect is still created and
            // registered.
            if (!content.GetPrefab().GetComponentInChildren<ParticleSystem>())
                EvravelDebug.LogError("無法正確創建特效對象：" + fp);
            var particle = this.ParticleManager.CreateParticle(content, item.transform);

            // Only restores from a config file attach it; the array path leaves the config file
            // unset.
            if (file != null)
                particle.SetConfigFile(file);
            // The saved clip values are applied before AddFx, so the track is built from restored
            // times.
            particle.UpdateProperties(item);
            AddFx(particle);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Creates the template once under the timeline GUI rect and deactivates it, so it never
        /// shows as a clip itself.
        /// </summary>
        internal TimelineClipUI GetTimelineClipPrefab()
        {
            if (!prefab)
            {
                var editor = PeldaRelEditor.Editor;
                var parent = editor.TimelineGUI.Rect;
                prefab = GenericTimelineClipUI.Create<TimelineParticleClipUI>(parent, "");
                prefab.gameObject.SetActive(false);
            }
            return prefab;
        }

        internal IEnumerable<VisionFile> CollectParticles()
        {
            // Select is lazy: OnSaveFlush runs for each effect only while the result is
            // enumerated, and runs again on every enumeration.
            return sfxBehaviours.Select(a => { a.OnSaveFlush(); return a.GetConfigFile(); });
        }
    }


    /// <summary>
    /// Builds effect objects in the scene and keeps the list that PlayerCall uses for playback and
    /// seeking.
    /// </summary>
    public class ParticleManager
    {
        public ParticleManager()
        {
            Init_ParticleSystemManager();
        }

        /// <summary>
        /// PlayerCall builds its jobs from this list in Prepare and walks it directly in
        /// SeekAsFrame.
        /// </summary>
        internal List<SFXBehaviourParticleSystem> particles;


        /// <summary>
        /// Each call creates a fresh list and passes another new PlayerCall to
        /// Player.RegisterObject.
        /// </summary>
        public void Init_ParticleSystemManager()
        {
            particles = new List<SFXBehaviourParticleSystem>();
            Player.RegisterObject(new PlayerCall());
        }


        /// <summary>
        /// Name suffix counter for this manager, so successive effects are named like "Name_0",
        /// "Name_1" and so on.
        /// </summary>
        int index = 0;



        internal SFXBehaviourParticleSystem CreateParticle(ResourceContentParticle content, TransformData locate)
        {
            var root = PeldaRelEditor.Editor.SceneRoot.FX;
            var go = new GameObject(content.DisplayName + "_" + index++);
            go.transform.SetParent(root);
            // The saved transform is applied to the wrapper; the next line then resets its scale
            // to one, whatever scale locate holds.
            locate.WriteToTransform(go.transform);
            go.transform.localScale = Vector3.one;

            var p = go.AddComponent<SFXBehaviourParticleSystem>();
            // The prefab instance is a child at local zero, so only the wrapper's transform places
            // it.
            var fx = GameObject.Instantiate(content.GetPrefab(), go.transform);
            fx.transform.localPosition = Vector3.zero;
            particles.Add(p);
            p.SetClip(content);
            p.SetReference(fx);
            p.sfxInit();
            // The name is set after sfxInit, so the clip keeps the content's display name.
            p.Clip.particleName = content.DisplayName;
            return p;
        }
    }

    /// <summary>
    /// Playback state for one effect during one prepared play session.
    /// </summary>
    public class ParticleSystemJob
    {
        public SFXBehaviourParticleSystem main;

        /// <summary>
        /// True once this job has started its system. PlayAs uses it to set the start offset and
        /// call Play only once per entry into the clip's range.
        /// </summary>
        public bool isPlaying = false;

        public ParticleSystem mainSys;

        public ParticleSystemJob(SFXBehaviourParticleSystem item)
        {
            main = item;
            this.mainSys = main.main;
            // Stopping with StopEmittingAndClear removes live particles, so each session starts
            // from an empty system.
            this.mainSys.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        internal void Pause()
        {
            isPlaying = false;
            // Pause freezes live particles in place rather than removing them.
            this.mainSys.Pause();
        }

        internal void Clear()
        {
            UnityEngine.Debug.Log("Manual Clear.");
            this.isPlaying = false;
            // StopEmitting halts emission but lets particles already alive finish.
            mainSys.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    class PlayerCall : IPlayableObject
    {
        /// <summary>
        /// Rebuilds the jobs from the effects present now; each job's constructor clears its
        /// system.
        /// </summary>
        public void Prepare()
        {
            this.isPrepared = true;
            Jobs.Clear();
            foreach (var item in PeldaRelEditor.Editor.FxModule.ParticleManager.particles)
            {
                Jobs.Add(new ParticleSystemJob(item));
            }
        }

        /// <summary>
        /// Does nothing unless Prepare has run. Otherwise it pauses every job, drops the jobs and
        /// waits for the next Prepare.
        /// </summary>
        public void QuitPlay()
        {
            if (!isPrepared)
                return;
            foreach (var item in Jobs)
            {
                item.Pause();
            }
            Jobs.Clear();
            this.isPrepared = false;
        }

        /// <summary>
        /// During playback time is played forward through the jobs; otherwise each effect is posed
        /// at that time.
        /// </summary>
        public void Seek(float time)
        {
            if (Player.isPlaying)
            {
                PlayAs(time);
            }
            else
            {
                SeekAsFrame(time);
            }
        }

        /// <summary>
        /// Example: a clip from 2 to 5 at time 3, not yet playing, gets system time 1 and starts.
        /// Later ticks inside the range only update simulationSpeed. At time 6 the second check
        /// calls Clear.
        /// </summary>
        private void PlayAs(float time)
        {
            foreach (var item in Jobs)
            {
                var particle = item.main.Clip;
                if (time >= particle.start && particle.end >= time)
                {
                    var main = item.mainSys.main;
                    main.simulationSpeed = Player.ElapseSpeed;
                    if (!item.isPlaying)
                    {
                        item.mainSys.time = time - particle.start;
                        item.mainSys.Play();
                        item.isPlaying = true;
                    }
                }
                if (time >= item.main.Clip.end)
                {
                    if (item.isPlaying)
                    {
                        item.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Works from the manager's list rather than Jobs, so it runs without Prepare. Out-of-range
        /// effects are cleared before any in-range effect is sought.
        /// </summary>
        private static void SeekAsFrame(float time)
        {
            var shouldSeek = new List<SFXBehaviourParticleSystem>();
            foreach (var item in PeldaRelEditor.Editor.FxModule.ParticleManager.particles)
            {
                var particle = item.Clip;
                if (time >= particle.start && time <= particle.end)
                {
                    shouldSeek.Add(item);
                }
                else { item.Clear(); }
            }
            foreach (var item in shouldSeek)
            {
                item.Seek(time);
            }
        }

        void print(object obj)
        {
            Debug.Log(obj.ToString());
        }

        /// <summary>
        /// Set by Prepare and reset by QuitPlay; QuitPlay checks it before touching the jobs.
        /// </summary>
        bool isPrepared = false;
        List<ParticleSystemJob> Jobs = new List<ParticleSystemJob>();
    }

}
