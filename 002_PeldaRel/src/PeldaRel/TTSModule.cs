/*
 * Tracks text-to-speech audio entities in the editor and mirrors each one onto the timeline
 * system. Metas are first looked up by their originName against a task's local URL or an asset
 * URL, and the import helper builds a new one only when none matches. Each registered audio
 * behaviour either gets its own TimelineTTS or, when subtitles already bind its clip, is parked in
 * boundVoices with no timeline. Binding and unbinding move a behaviour between those two states.
 * Restoring saved files patches missing clip data before re-importing, and saving collects config
 * files from behaviours not marked as destroyed.
 */
using PeldaRel.EditorUI;
using Evravel.AnimizRest;
using Evravel.TTS.Data.Task;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PeldaRel.Common;
using PeldaRel.ExAssets;
using PeldaRel.Module.Core;
using PeldaRel.Timelines;
using PeldaRel.UI;
using PeldaRel.UI.TTS;
namespace PeldaRel
{
    public class TTSModule : EditorModule
    {
        public Metas<TTSMeta> TTSMeta;
        /// <summary>
        /// Built with this module so the helper can call back into it while importing.
        /// </summary>
        private TTSImportUtil util;
        TimelineTTSClipUI prefab;
        /// <summary>
        /// Every registered behaviour, bound or not; entries are filtered by MarkAsDestroyed when
        /// read, not removed.
        /// </summary>
        private List<AudioBehaviourLocalTTS> audioBehaviours;
        /// <summary>
        /// Subset of audioBehaviours whose clip is bound to subtitles; these have no entry in
        /// timelines.
        /// </summary>
        private List<AudioBehaviourLocalTTS> boundVoices;
        /// <summary>
        /// Timeline per behaviour, keyed by the behaviour's guid, so a timeline can be found again
        /// for removal.
        /// </summary>
        private Dictionary<string, TimelineTTS> timelines;

        public TTSModule()
        {
            // Makes openTTSWindow reachable by the name "OpenTTSPanel" through the app's event
            // exposure.
            AM3D.program.App.ExposeEvent( openTTSWindow, "OpenTTSPanel" );
            TTSMeta = new Metas<TTSMeta>();
            audioBehaviours = new List<AudioBehaviourLocalTTS>();
            boundVoices = new List<AudioBehaviourLocalTTS>();
            this.timelines = new Dictionary<string, TimelineTTS>();
            util = new TTSImportUtil(this);
        }


        /// <summary>
        /// Reuses or builds the meta, turns its codec string into an audio type, and hands file
        /// location, type, name and data to the import helper.
        /// </summary>
        public void CreateTTS(TTSData data)
        {
            var meta = CreateMeta(data);
            var file = meta.location;
            var name = meta.name;
            var audioFormat = VisionHelper.GetAudioTypeFromCodecString(meta.Data.Codec);
            util.AddTTSFile(file, audioFormat, name, data);
        }

        /// <summary>
        /// 虽然已经创建, 但是只能创建一次的.
        /// </summary>

        public TTSMeta CreateMeta(TTSData data)
        {
            if (TryRichMetaFromUrl(data.task.LocalUrl, out var meta))
            {
                return meta;
            }
            return util.CreateMeta(data);
        }
        /// <summary>
        /// Linear search for the first meta whose originName equals the URL, using ordinal
        /// comparison; returns false and a null meta when nothing matches.
        /// </summary>
        public bool TryRichMetaFromUrl(string url, out TTSMeta meta)
        {
            meta = TTSMeta.Items.Where(m => string.Equals(m.originName, url)).FirstOrDefault();
            return meta != null;
        }
        public TTSMeta CreateMeta(AnimizAssetInfo asset)
        {
            if (TryRichMetaFromUrl(asset.url, out var meta))
            {
                return meta;
            }
            return util.CreateMeta(asset);
        }
        /// <summary>
        /// The behaviour is always recorded. Only a clip that subtitles do not yet bind (checked by
        /// its ObjectID) gets a timeline; otherwise it goes straight to boundVoices.
        /// </summary>
        public void CreateTimeline(AudioBehaviourLocalTTS audioContent)
        {

            this.audioBehaviours.Add(audioContent);
            var rte2 = Editor;
            if (!rte2.Subtitles.IsVoiceBound(audioContent.Reference.ObjectID))
            {
                TimelineTTS item = new TimelineTTS(audioContent);
                timelines.AddOrCover(audioContent.guid, item);
                rte2.TimelineSystem.Timelines.Add(item);
            }
            else
            {
                this.boundVoices.Add(audioContent);
            }
        }
        /// <summary>
        /// Unlike CreateTimeline, this does not check the subtitle binding and does not add to
        /// audioBehaviours; it assumes the behaviour is already registered.
        /// </summary>
        internal void RestoreTimeline(AudioBehaviourLocalTTS audioEntity)
        {
            TimelineTTS item = new TimelineTTS(audioEntity);
            timelines.AddOrCover(audioEntity.guid, item);
            Editor.TimelineSystem.Timelines.Add(item);
        }

        /// <summary>
        /// Expects a timeline stored under the behaviour's guid; the dictionary indexer throws
        /// KeyNotFoundException otherwise. The behaviour itself stays in audioBehaviours.
        /// </summary>
        internal void DeleteTimeline(AudioBehaviourLocalTTS audioContent)
        {
            if (audioBehaviours.Contains(audioContent))
            {
                var time = timelines[audioContent.guid];
                Editor.TimelineSystem.Timelines.Remove(time);
                timelines.Remove(audioContent.guid);
            }
        }

        /// <summary>
        /// Walks every registered behaviour, so each one whose clip has this ObjectID loses its
        /// timeline and is marked as bound, not just the first.
        /// </summary>
        internal void DeleteTimeline(int boundVoiceID)
        {
            for (int i = audioBehaviours.Count, j = 0; j < i; j++)
            {
                if (audioBehaviours[j].Reference.ObjectID == boundVoiceID)
                {
                    var time = timelines[audioBehaviours[j].guid];
                    Editor.TimelineSystem.Timelines.Remove(time);
                    timelines.Remove(audioBehaviours[j].guid);
                    boundVoices.Add(audioBehaviours[j]);
                }
            }
        }

        /// <summary>
        /// Lazily creates one hidden clip under the timeline GUI rect to serve as a template.
        /// Unity's bool conversion treats a destroyed prefab as missing, so it is rebuilt in that
        /// case.
        /// </summary>
        public TimelineTTSClipUI GetTimelineClipPrefab()
        {
            if (!prefab)
            {
                var parent = Editor.TimelineGUI.Rect;
                prefab = GenericTimelineClipUI.Create<TimelineTTSClipUI>(parent, "");
                prefab.gameObject.SetActive(false);

            }
            return prefab;
        }

        public void RestoreOldTTSFile(FileHandlerTTSFile.Audio_TTS_File file)
        {
            // The saved file refers to its source by MD5; with no matching link in the current
            // scene, an error is shown and nothing is imported.
            var src = AssetDatabase.CurrentScene.GetLink(file.sourceMD5);
            if (null == src)
            {
                TTSFileSourceLostError(file);
                return;
            }
            RestoreTTSFileFromSource(file, src);
        }

        private void RestoreTTSFileFromSource(FileHandlerTTSFile.Audio_TTS_File file, VisionRawDataLink src)
        {
            var clip = file.clip;
            if (null == clip)
            {
                EvravelDebug.LogError("音频是失效的内容, 无法加载. ");
                GlobalCanvas.MessageBox("语音合成内容信息丢失, 无法重新加载, 如需要帮助请提交次原工程于客服获取帮助.");
                return;
            }

            // Fills in any missing data, configuration or task before importing, so the import
            // helper receives a complete clip.
            clip.data = TryfixClipdata(src, clip, clip.data);
            file.clip = clip;
            util.AddTTSFromLocalFile(file, src);
        }

        /// <summary>
        /// Creates defaults only for null parts and leaves existing ones untouched. A created task
        /// uses the source's origin file name as both URLs, so later lookups by LocalUrl can match
        /// on that file name.
        /// </summary>
        static TTSData TryfixClipdata(VisionRawDataLink src, TTSAudioClip clip, TTSData data)
        {
            if (data == null)
            {
                data = clip.data = new TTSData()
                {
                    role = new TTSRole(),
                    historyUrl = "",
                    setting = new TTSSetting()
                };
            }
            if (null == clip.config)
            {
                clip.config = new TTSTaskConfiguration();
            }
            if (null == data.task)
            {
                data.task = new TTSTask()
                {
                    TaskID = "Local TTS File",
                    OnlineUrl = src.originFileName,
                    LocalUrl = src.originFileName
                };
            }
            return data;
        }
        internal IEnumerator WaitTTSLoadFinished()
        {
            yield break;
        }
        /// <summary>
        /// Null-conditional access keeps the message buildable even when the file or its clip is
        /// null; those parts print empty.
        /// </summary>
        private static void TTSFileSourceLostError(FileHandlerTTSFile.Audio_TTS_File file)
        {
            HinxCor.Win32.MessageBox.ShowTopMost(
                $"丢失素材:tts,audio@{file?.sourceMD5}\n" +
                $"从{file?.clip?.start}到{file?.clip?.end}, 文本({file?.clip?.content})");
            EvravelDebug.TODO("检测到音频配置, 但是无法加载音频源文件, 需要重新合成");
        }

        void openTTSWindow()
        {
            GlobalCanvas.Singleton.OpenTTSWindow();
        }

        /// <summary>
        /// Deferred query: OnSaveFlush runs for each live behaviour only when the result is
        /// enumerated, and runs again on every enumeration.
        /// </summary>
        internal IEnumerable<Vision.MovieDirector.VisionFile> CollectTTSFiles()
        {
            return audioBehaviours.Where(voice => !voice.MarkAsDestroyed).Select(a =>
            {
                a.OnSaveFlush();
                return a.GetConfigFile();
            });
        }
        internal List<AudioBehaviourLocalTTS> ListAudioBehaviour()
        {
            // Returns a fresh list in every case, so callers may modify it without touching
            // audioBehaviours.
            if (this.audioBehaviours == null || this.audioBehaviours.Count == 0) return new List<AudioBehaviourLocalTTS>();
            return this.audioBehaviours.Where(a => !a.MarkAsDestroyed).ToList();
        }
        internal bool IsExistAudio(int audioID)
        {
            // An ID of zero is treated as no audio. The null-conditional Reference lets behaviours
            // without a clip be skipped instead of throwing.
            if (audioID == 0) return false;
            for (int i = audioBehaviours.Count, j = 0; j < i; j++)
            {
                if (audioBehaviours[j].Reference?.ObjectID == audioID)
                {
                    return true;
                }
            }
            return false;
        }

        internal List<TTSAudioClip> GetUnbindVoices()
        {
            // Unbound voices are the live behaviours not in boundVoices, returned as their clips.
            List<AudioBehaviourLocalTTS> list = ListAudioBehaviour().Where(audioBehaviour => !boundVoices.Contains(audioBehaviour)).ToList();
            var count = list.Count;
            List<TTSAudioClip> rst = new List<TTSAudioClip>();
            for (int i = 0; i < count; i++)
            {
                rst.Add(list[i].Reference);
            }
            return rst;
        }

        internal TTSAudioClip GetBoundVoice(int voiceID)
        {
            for (int i = boundVoices.Count, j = 0; j < i; j++)
            {
                if (boundVoices[j].Reference.ObjectID == voiceID)
                {
                    return boundVoices[j].Reference;
                }
            }
            return null;
        }

        internal AudioBehaviourLocalTTS GetVoiceEntity(int voiceID)
        {
            List<AudioBehaviourLocalTTS> list = ListAudioBehaviour();
            for (int i = list.Count, j = 0; j < i; j++)
            {
                if (list[j].Reference.ObjectID == voiceID)
                {
                    return list[j];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by clip reference and acts on the first match only. The behaviour is added to
        /// boundVoices before its timeline is removed; an unregistered clip changes nothing.
        /// </summary>
        internal void AddBindVoice(TTSAudioClip boundVoice)
        {
            for (int i = audioBehaviours.Count, j = 0; j < i; j++)
            {
                if (audioBehaviours[j].Reference == boundVoice)
                {
                    this.boundVoices.Add(audioBehaviours[j]);
                    this.DeleteTimeline(audioBehaviours[j]);
                    return;
                }
            }
        }

        /// <summary>
        /// Reverse of AddBindVoice: for the first behaviour with this ObjectID, removes it from
        /// boundVoices and rebuilds its timeline.
        /// </summary>
        internal void RemoveBoundVoice(int voiceID)
        {
            for (int i = audioBehaviours.Count, j = 0; j < i; j++)
            {
                if (audioBehaviours[j].Reference.ObjectID == voiceID)
                {
                    boundVoices.Remove(audioBehaviours[j]);
                    this.RestoreTimeline(audioBehaviours[j]);
                    return;
                }
            }
        }
    }
}
