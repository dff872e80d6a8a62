/*
 * Imports audio files into the editor's AudioModule. Each file is loaded into an AudioClip with
 * UnityWebRequest and wrapped, together with AudioInfo read through MediaInfo, in a
 * ResourceContentAudio; both are attached to a new AudioBehaviourLocalAudio object that is
 * registered with the module. New imports run through import or AddAudioFile, then
 * ImportFileAsync, then addAudioFile, which places the clip at the current playhead;
 * ImportSavedAudio rebuilds a behaviour from a saved SoundClip instead. CreateMeta builds
 * AudioMeta for a downloaded asset, adds it to the module and writes it beside the cached file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using HinxCor.Win32;
using LitJson;
using Evravel.AnimizRest;
using QualaDex;
using UnityEngine;
using UnityEngine.Networking;
using PeldaRel;
using PeldaRel.Audio;
using PeldaRel.Common;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;

namespace PeldaRel.Audio
{
    public class AudioImportUtil
    {
        AudioModule module;
        Dictionary<string, AudioClip> loadedAudios = new Dictionary<string, AudioClip>();
        public AudioImportUtil (AudioModule module)
        {
            this.module = module;
        }

        public AudioMeta CreateMetaFromFile (string metaFile)
        {
            string json = File.ReadAllText(metaFile);
            return VisionHelper.YamlToObject<AudioMeta>(json);
        }

        /// <summary>
        /// 本方法需要明确得到audio文件本身, 有可能需要重写
        /// </summary>
        internal AudioMeta CreateMeta(AnimizAssetInfo asset)
        {
            string realfile;
            // Only a file already in the download cache can get meta; otherwise an error is logged
            // and null is returned.
            bool exists = DownloadMgr.TestCacheFile(asset.url, out realfile);
            if (!exists)
            {
                EvravelDebug.LogError("文件不存在, 无法创建meta");
                return null;
            }
            FileInfo fi = new FileInfo(realfile);

            var mediaInfo = new MediaInfoLib.MediaInfo();
            mediaInfo.Open(fi.FullName);

            //need to create a meta
            AudioMeta m = new AudioMeta(new AudioInfo(mediaInfo));
            m.name = asset.name;
            m.originName = asset.url;
            m.location = realfile;
            m.md5 = AssetDatabase.CurrentScene.CheckMD5ForFile(realfile);
            module.AudioMeta.Items.Add(m);

            //inbrowser 必须以后缀.meta结尾
            EvravelDebug.Tips("完成音频的meta生成");
            string js = VisionHelper.ToYaml(m);
            // Written as YAML beside the cached file with .meta appended to its full name, so
            // clip.mp3 becomes clip.mp3.meta.
            File.WriteAllText(realfile + ".meta", js);
            return m;
        }

        public void AddAudioFile (string filename, AudioType type,string displayName)
        {
            CoroutineProcessor.Begin(ImportFileAsync(filename,type, displayName));
        }

        public void import (string file,string title)
        {
            CoroutineProcessor.Begin(importFileAsync (file, title));
        }

        IEnumerator importFileAsync (string filename,string name)
        {
            PeldaRelEditor.Editor.Utility.DisplayProgressBar("导入文件", "音频导入中", 0);
            string fileExtension = Path.GetExtension(filename);
            // MPEG is used only when there is no extension; an unrecognised one yields UNKNOWN.
            // For example, 'voice.WAV' gives WAV, 'take1' gives MPEG and 'a.flac' gives UNKNOWN.
            var type = AudioType.MPEG;
            if (!string.IsNullOrEmpty(fileExtension))
            {
                type = AudioClipUtil.ExtensionToAudioType(fileExtension);
            }
            yield return ImportFileAsync(filename, type, name);
        }

        public IEnumerator ImportFileAsync(string filename, AudioType type, string name)
        {
            if (!File.Exists(filename))
            {
                EvravelDebug.LogError("文件不存在,无法加载为音频," + filename);
                yield break;
            }
            // filename is passed by ref, so the request and the stored reference use whatever path
            // EnsureAudioFile leaves in it.
            Storage.EnsureAudioFile(ref filename,type);
            var req = UnityWebRequestMultimedia.GetAudioClip(filename, type);
            var ao = req.SendWebRequest();
            // Yields before each progress update, so the bar shows progress measured after a frame
            // has passed.
            while (!req.isDone)
            {
                yield return new WaitForEndOfFrame();
                PeldaRelEditor.Editor.Utility.DisplayProgressBar("导入文件", "音频导入中", ao.progress);
            }

            if (!string.IsNullOrEmpty(req.error))
            {
                // On error no clip is created; the progress bar is still cleared below.
                Program.HandleRequestError(req, "导入音频");
            }
            else
            {
                AudioClip clip = DownloadHandlerAudioClip.GetContent(req);
                clip.name = name;
                addAudioFile(filename, clip, type, name);
            }
            PeldaRelEditor.Editor.Utility.ClearProgressBar();
        }

        internal IEnumerator ImportSavedAudio(SoundClip clip)
        {
            string filePath;
            // The md5 lookup takes priority over the stored path. If the lookup fails, the
            // stored path is used.
            if (string.IsNullOrWhiteSpace(clip.md5) ||
                !AssetDatabase.CurrentScene.tryGetResource(clip.md5, out _, out filePath))
                filePath = clip.ReferenceSoundFile;
            // An UNKNOWN type is replaced with MPEG on the saved clip object itself, so the change
            // stays on it.
            if (clip.type == AudioType.UNKNOWN)
                clip.type = AudioType.MPEG;
            UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(filePath, clip.type);
            var ao = request.SendWebRequest();
            while (!ao.isDone)
            {
                yield return new WaitForEndOfFrame();
                PeldaRelEditor.Editor.Utility.DisplayProgressBar("导入文件", "音频导入中", ao.progress);
            }
            if (request.isHttpError || request.isNetworkError)
                MessageBox.ShowTopMost(request.error, "导入音频出错");
            else
            {
                AudioClip req = DownloadHandlerAudioClip.GetContent(request);
                ResourceContentAudio content = CreateWith(filePath);
                content.AudioClip = req;
                content.audioType = clip.type;
                GameObject item = new GameObject(clip.AudioName){transform = { position = Vector3.zero } };
                AudioBehaviourLocalAudio audioBehaviour = item.AddComponent<AudioBehaviourLocalAudio>();
                audioBehaviour.SetReference(content);
                // The 'as' cast passes null when the saved clip is not a LocalAudioClip.
                audioBehaviour.SetClip(clip as LocalAudioClip);
                audioBehaviour.InitAudioBehaviour();
                module.Create(audioBehaviour);
            }
        }

        void addAudioFile (string filename, AudioClip audioclip, AudioType type,string displayName)
        {
            ResourceContentAudio content = CreateWith(filename);
            content.AudioClip = audioclip;
            content.audioType = type;

            LocalAudioClip clip = new LocalAudioClip();
            // The reference path and md5 come from the content's file path, which CreateWith built
            // from the absolute path.
            var md5File = content.GetFilePath();
            clip.ReferenceSoundFile = md5File;
            clip.md5 = AssetDatabase.CurrentScene.CheckMD5ForFile(md5File);
            // The new clip starts at the current playhead and ends its own length later: at 12.5 s
            // with a 3.2 s file it spans 12.5 to 15.7.
            clip.start = Player.Time.time;
            clip.length = (float)content.Length.TotalSeconds;

            clip.end = clip.start + clip.length;
            clip.AudioName = displayName;

            GameObject item = new GameObject{transform = { position = Vector3.zero } }.gameObject;
            AudioBehaviourLocalAudio audioBehaviour = item.AddComponent<AudioBehaviourLocalAudio>();
            audioBehaviour.SetClip(clip);
            audioBehaviour.SetReference(content);
            audioBehaviour.InitAudioBehaviour();
            item.name = displayName;
            module.Create(audioBehaviour);
        }

        // create the content wih filename
        ResourceContentAudio CreateWith (string relativeFileName)
        {
            // A relative name resolves against the current working directory.
            FileInfo fi = new FileInfo(relativeFileName);

            var lib = new MediaInfoLib.MediaInfo();
            lib.Open(fi.FullName);
            AudioInfo i = new AudioInfo(lib);
            // MediaInfo is closed once AudioInfo has been read, so the content keeps only the
            // extracted info and the absolute path.
            lib.Close();
            return new ResourceContentAudio(i,new ContentSource_AudioFile(i, fi.FullName));
        }
    }
}
