/*
 * Manages audio clips in the editor. Clips come either from files the user picks or from saved
 * SoundClip data, which AudioImportUtil restores; local files are decoded through
 * UnityWebRequestMultimedia and wrapped in an AudioBehaviourLocalAudio. Each behaviour is
 * registered with AudioModule, which pairs it with a TimelineAudio added to the timeline system.
 * AudioModule keeps its behaviour list and a guid-keyed timeline map in step through Create and
 * Destroy, and reuses AudioMeta records matched by source url before new ones are made.
 * AudioSystemUtil handles the local file path and ends in a call back into
 * Editor.AudioModule.Create, while TimelineClipAudio writes edited start and end times back into
 * its LocalAudioClip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evravel.AnimizRest;
using UnityEngine;
using static PeldaRelEditor;
using PeldaRel.Module.Core;
using UnityEngine.Networking;
using PeldaRel.UI;
using System.Linq;
using System.IO;
using PeldaRel.Audio;
using UnityGUIFramework.Core;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;
namespace PeldaRel
{
    public class AudioModule : EditorModule
    {
        /// <summary>
        /// Cache of audio metadata; TryRichMetaFromUrl scans its Items by originName so that
        /// CreateMeta can return an existing record for a url it has already seen.
        /// </summary>
        public Metas<AudioMeta> AudioMeta;
        
        AudioImportUtil util;
        /// <summary>
        /// Create and Destroy keep audioBehaviours and audioTimelines in step: a behaviour added to
        /// this list also has its guid mapped to the TimelineAudio that was added to the timeline
        /// system, and both are removed together.
        /// </summary>
        List<VisionAudioBehaviour> audioBehaviours;
        Dictionary<string, TimelineAudio> audioTimelines = new Dictionary<string, TimelineAudio>();

        public AudioModule()
        {
            AudioMeta = new Metas<AudioMeta>();
            util = new AudioImportUtil(this);
            audioBehaviours = new List<VisionAudioBehaviour>();
        }

        public void RestoreAudio(SoundClip clip)
        {
            RestoreAudios(new SoundClip[] { clip });
        }

        public void RestoreAudios(SoundClip[] audios)
        {
            // Null or empty input returns before any coroutine starts, so no progress bar is
            // shown.
            if (audios == null || audios.Length == 0)
            {
                return;
            }
            CoroutineProcessor.Begin(RestoreAudiosAsync(audios), "RestoreAudios");
        }

        IEnumerator RestoreAudiosAsync(SoundClip[] audios)
        {
            float current = 0;
            int length = audios.Length;
            for (int i = 0; i < length; i++)
            {
                var audio = audios[i];
                // The title shows the count before this item and the bar the count after it: with
                // 4 clips the first step reads (0/4) at 0.25 and the last reads (3/4) at 1.0.
                // current is a float, so the division is not truncated.
                Editor.Utility.DisplayProgressBar($"导入音频中({current}/{length})", audio.AudioName, (++current) / length);
                // Clips are imported one at a time; the next starts only after this import's
                // enumerator finishes.
                yield return util.ImportSavedAudio(audio);
            }
            // Cleared only after the loop has run through every clip.
            Editor.Utility.ClearProgressBar();

        }


        IEnumerator RestoreContentTo(SoundClip clip)
        {
            if (!(clip is LocalAudioClip))
            {
                VisionHelper.ToObject<LocalAudioClip>(VisionHelper.ToJson(clip));
            }
            // The md5 is looked up in the current scene's resources; if that lookup gives a blank
            // reference path, the path stored on the clip is used instead.
            var md5 = clip.md5;
            string origin_url ,ref_path;
            Common.AssetDatabase.CurrentScene.tryGetResource(md5, out origin_url ,out ref_path);
            if (string.IsNullOrWhiteSpace(ref_path))
            {
                ref_path = clip.ReferenceSoundFile;
            }
            var name = clip.AudioName;
            var fileType = clip.type;
            // Clips saved without a known type are read as MPEG.
            if (fileType == AudioType.UNKNOWN)
            {
                fileType = AudioType.MPEG;
            }
            yield return util.ImportFileAsync(ref_path, fileType, name);
        }

        public void ImportAudioContent(string file, string title)
        {
            util.import(file, title);
        }
#pragma warning disable
        TimelineAudioClip prefab;

        internal TimelineClipUI GetTimelineClipPrefab()
        {
            // Unity's overloaded bool treats a destroyed object as false, so the prefab is rebuilt
            // if it was destroyed; it is created under the timeline GUI rect and kept inactive.
            if (!prefab)
            {
                var UIParent = Editor.TimelineGUI.Rect;
                prefab = GenericTimelineClipUI.Create<TimelineAudioClip>(UIParent);
                prefab.gameObject.SetActive(false);
            }
            return prefab;
        }

        public void Create(AudioBehaviourLocalAudio audioContent)
        {
            // Adding the same behaviour twice does nothing, so a behaviour never gets a second
            // timeline.
            if (!audioBehaviours.Contains(audioContent))
            {
                audioBehaviours.Add(audioContent);
                var timeline = new TimelineAudio(audioContent);
                audioTimelines.AddOrCover(audioContent.guid, timeline);

                Editor.TimelineSystem.Timelines.Add(timeline);

            }
        }

        public void Destroy(AudioBehaviourLocalAudio audioContent)
        {
            if (audioBehaviours.Contains(audioContent))
            {
                audioBehaviours.Remove(audioContent);
                // Create put this guid in the map when it added the behaviour, so the lookup finds
                // it here; the timeline is then dropped from both the map and the timeline system.
                var timeline = audioTimelines[audioContent.guid];
                audioTimelines.Remove(audioContent.guid);
                Editor.TimelineSystem.Timelines.Remove(timeline);
            }
        }


        internal IEnumerator WaitAudioFileLoadFinished()
        {
            yield break;
        }

        public bool TryRichMetaFromUrl(string url, out AudioMeta meta)
        {
            // Matches originName by ordinal comparison; the first match wins, and meta is null
            // when nothing matches.
            meta = this.AudioMeta.Items.Where(m => string.Equals(m.originName, url)).FirstOrDefault();
            return meta != null;
        }

        public List<VisionAudioBehaviour> ListAudioBehaviour()
        {
            // Both branches return a new list, leaving out behaviours flagged MarkAsDestroyed, so
            // callers can change the result without touching the module's own list.
            if (audioBehaviours == null || audioBehaviours.Count == 0)
            {
                return new List<VisionAudioBehaviour>();
            }
            else
            {
                return audioBehaviours.Where(a => !a.MarkAsDestroyed).ToList();
            }
        }

        public AudioMeta CreateMeta(AnimizAssetInfo asset)
        {
            // An existing meta with the same url is reused; only unseen urls go to
            // util.CreateMeta.
            if (TryRichMetaFromUrl(asset.url, out AudioMeta meta))
            {
                return meta;
            }
            return util.CreateMeta(asset);
        }
        public AudioMeta CreateMetaByFile(string metaFile)
        {
            return util.CreateMetaFromFile(metaFile);
        }
        public void CreateAudio(AnimizAssetInfo asset)
        {
            var meta = CreateMeta(asset);
            var url = meta.location;
            var name = meta.name;
            // The audio type comes from the codec string in the meta data, not from the file
            // extension.
            var type = VisionHelper.GetAudioTypeFromCodecString(meta.Data.Codec);
            util.AddAudioFile(url, type, name);
        }

        public void LoadClip(AnimizAssetInfo asset , System.Action<AudioClip> callback)
        {
            var meta = CreateMeta(asset);
            var url = meta.location;
            var name = meta.name;
            var type = VisionHelper.GetAudioTypeFromCodecString(meta.Data.Codec);
			// A location containing '+' is copied to a fresh temp file, and the request is made
			// against that copy instead.
			if (url.Contains("+"))
			{
				var path = Path.GetTempFileName();
				Storage.Copy(url, path, true);
				url = path;
			}

			var req = UnityWebRequestMultimedia.GetAudioClip(url, type);
			// The callback runs once, when the request completes: with the decoded clip on
			// success, or with null after the error has been reported.
			req.SendWebRequest().completed += ao =>
			{
				if (!string.IsNullOrEmpty(req.error))
				{
					Program.HandleRequestError(req, "导入音频");
				}
				else
				{
					AudioClip target = DownloadHandlerAudioClip.GetContent(req);
					
                    callback.Invoke(target);
					return;
				}
                callback.Invoke(null);
            };

        }

        internal void ImportAudioFromFile()
        {
            FileBrowserUtil.OpenMp3File(file =>
            {
                // An empty path, or one that does not exist, is treated as a cancelled dialog; a
                // file without an extension is rejected before import.
                if (!string.IsNullOrWhiteSpace(file) && File.Exists(file))
                {
                    if (string.IsNullOrEmpty(Path.GetExtension(file)))
                    {
                        GlobalCanvas.Message("不支持的文件类型", MessageType.Log);
                        return;
                    }
                    else
                    {
                        var displayName = Path.GetFileNameWithoutExtension(file);
                        ImportAudioContent(file, displayName);
                    }
                }
                else
                {
                    GlobalCanvas.Message("用户取消", MessageType.Log);
                }
                
            });
        }

        internal IEnumerable<Vision.MovieDirector.VisionFile> CollectAudioFiles()
        {
            // Select is lazy: OnSaveFlush runs on each behaviour only while the result is being
            // enumerated, and runs again on every further enumeration.
            return audioBehaviours.Select(a => { a.OnSaveFlush(); return  a.GetConfigFile(); });
        }
    }


    class AudioSystemUtil
    {
        internal static void LoadFromLocalAudioFileAsync(string fileName)
        {
            // Empty names and missing files return silently without starting a coroutine.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            if (!File.Exists(fileName))
            {
                return;
            }
            CoroutineProcessor.Begin(importFileAsync(fileName));
        }

        private static IEnumerator importFileAsync(string filename)
        {
            // Waits for one frame end before the progress bar is first shown.
            yield return new WaitForEndOfFrame();
            Editor.Utility.DisplayProgressBar("导入文件", "音频导入中", 0);

            var extension = Path.GetExtension(filename);
            // MPEG is the default when the file has no extension; otherwise the extension picks
            // the type.
            var audioType = AudioType.MPEG;
            if (!string.IsNullOrEmpty(extension))
            {
                audioType = AudioClipUtil.ExtensionToAudioType(extension);
            }
            var loadPath = filename;
            if (filename.Contains("+"))
            {
                var tempPath = Path.GetTempFileName();
                Storage.Copy(filename, tempPath, true);
                loadPath = tempPath;
            }
            var req = UnityWebRequestMultimedia.GetAudioClip(loadPath, audioType);
            var ao = req.SendWebRequest();
            // Polls once per frame end, updating the bar with the request's progress until the
            // request is done.
            while (!req.isDone)
            {
                yield return new WaitForEndOfFrame();
                Editor.Utility.DisplayProgressBar("导入文件", "音频导入中", ao.progress);
            }
            if (!string.IsNullOrEmpty(req.error))
            {
                Program.HandleRequestError(req, "导入音频");
            }
            else
            {
                AudioClip target = DownloadHandlerAudioClip.GetContent(req);
                // The name passed in comes from the original filename, not from any temporary copy.
                AddAudioFile(filename, target, audioType, Path.GetFileNameWithoutExtension(filename));
            }
            // Runs on both the error path and the success path.
            Editor.Utility.ClearProgressBar();
        }

        internal static void AddAudioFile(string filename, AudioClip audioclip, AudioType type, string displayName)
        {
            // Media info is read from filename as passed in, so for a '+' path it comes from the
            // original file, not from the temp copy.
            ResourceContentAudio soundpiece = CreateWith(filename);
            soundpiece.AudioClip = audioclip;
            soundpiece.audioType = type;

            // 添加到项目中
            LocalAudioClip audioclip_json = new LocalAudioClip();
            var relativeFile = soundpiece.GetFilePath();
            audioclip_json.ReferenceSoundFile = relativeFile;
            audioclip_json.md5 = Common.AssetDatabase.CurrentScene.CheckMD5ForFile(relativeFile);
            // The clip starts at the player's current time and ends one clip length later: at time
            // 12.5 with a 3.2 s file, start is 12.5 and end is 15.7.
            audioclip_json.start = Player.Time.time;
            audioclip_json.length = (float)soundpiece.Length.TotalSeconds;
            audioclip_json.end = audioclip_json.start + audioclip_json.length;
            audioclip_json.AudioName = displayName;

            Common.AssetDatabase.CurrentScene.CheckMD5ForFile(relativeFile);

            // The nested initializer sets the new object's transform position to the origin;
            // .gameObject returns that same object.
            AudioBehaviourLocalAudio behaviour = new GameObject { transform = { position = Vector3.zero } }.gameObject.AddComponent<AudioBehaviourLocalAudio>();
            // The clip and reference are set before InitAudioBehaviour, and AudioModule.Create
            // then adds the behaviour's timeline.
            behaviour.SetClip(audioclip_json);
            behaviour.SetReference(soundpiece);
            behaviour.InitAudioBehaviour();
            Editor.AudioModule.Create(behaviour);
        }

        internal static ResourceContentAudio CreateWith(string relativeFileName)
        {
            var fileinfo = new FileInfo(relativeFileName);

            MediaInfoLib.MediaInfo info = new MediaInfoLib.MediaInfo();
            // MediaInfo is opened on the full path, read into AudioInfo and closed before the
            // content objects are built.
            info.Open(fileinfo.FullName);
            AudioInfo data = new AudioInfo(info);
            info.Close();
            return new ResourceContentAudio(data, new ContentSource_AudioFile(data, fileinfo.FullName));
        }
    }

	/// <summary>
	/// Wraps an AudioSource as the value type of TimelineClipAudio; its state code is whatever
	/// GetHashCode returns for this wrapper.
	/// </summary>
	public class AudioSourceMajor:StateCodeObject
	{
		public AudioSource Source { get; }

		public AudioSourceMajor(AudioSource source)
		{
			Source = source;
		}
		public int GetStateCode()
		{
			return GetHashCode();
		}
	}

	/// <summary>
	/// Timeline clip for one LocalAudioClip. After a new value is set and after an edit, its
	/// StartTime and EndTime are written back through CharacterMotivateHelper.UpdateNewTime; both
	/// hooks skip the write when AudioClipSource is null.
	/// </summary>
	public class TimelineClipAudio : TimelineClip<AudioSourceMajor>
	{
		public LocalAudioClip AudioClipSource { get; set; }
		public override void ReloadData()
		{
            
		}

		protected override void onSetNewValue()
		{
            if(AudioClipSource != null)
            {
                CharacterMotivateHelper.UpdateNewTime(AudioClipSource, StartTime, EndTime);
            }
		}

		public override void OnAfterEdit()
		{
            if(AudioClipSource != null)
            {
                CharacterMotivateHelper.UpdateNewTime(AudioClipSource , StartTime , EndTime);
            }
		}
	}
}
