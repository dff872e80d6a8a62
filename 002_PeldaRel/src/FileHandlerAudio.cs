/*
 * Loads audio entries stored as JSON. Generate deserializes the file into an AudioFile, hands its
 * clip to the editor's audio module for restoring, and returns it, reporting the clip's md5 as its
 * single dependency.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Vision.MovieDirector;

    class FileHandlerAudio : IFileHandlerFullName
{
    public class  AudioFile:VisionFileJsonSerialized
    {
        public LocalAudioClip Clip { get; set; }
        /// <summary>
        /// Each new AudioFile gets a random "audio_" name with a ".json" extension, a prefix
        /// CanHandle accepts.
        /// </summary>
        public AudioFile()
        {
            Clip = new LocalAudioClip();
            recomputeNameForThisFile();
        }
        /// <summary>
        /// Never reports unsaved changes.
        /// </summary>
        public override bool MarkAsDirty
        {
            get
            {
                return false;
            }
        }
        public override void CopyThisTo(Stream  s)
        {
            base.CopyThisTo(s);
        }
        public override void ReadFile(string filename)
        {
            base.ReadFile(filename);
        }
        /// <summary>
        /// Deserializes a whole AudioFile but keeps only its Clip.
        /// </summary>
        protected override void onReadFromJson(string json)
        {
           var k =  VisionHelper.ToObject<AudioFile>(json);
            Clip = k.Clip;
        }

        public override List<string> ListDependence()
        {
            return new List<string>() { Clip.md5 };
        }

        internal void recomputeNameForThisFile()
        {
            this.Name = "audio_" + UidGenerator.GetRamString(16);
            this.Extension = ".json" ;
        }
    }
    public bool CanHandle(string fileName)
    {
        return Path.GetFileName(  fileName).StartsWith("audio");
    }

    public VisionFile Generate(string fileName)
    {
      AudioFile AudioFile =  VisionHelper.ToObject<AudioFile>(File.ReadAllText(fileName));
        PeldaRelEditor.Editor.AudioModule.RestoreAudio(AudioFile.Clip);
        return AudioFile;
    }
}
