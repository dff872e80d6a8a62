/*
 * Stores a MovieDirectorProject as the project.json entry of the editor's work cache. It writes
 * JSON with VisionHelper.ToJson and reads it back with LitJson's JsonMapper. Creating an instance
 * builds a default project and registers the instance with the editor's SaveAndLoad module, so
 * PeldaRelEditor.Editor must exist first. Flush calls SaveFlush before writing, so the file always
 * holds the live editor state at save time.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using PeldaRel.Decomposing;
using Vision.MovieDirector;
using static WorkCache;

namespace PeldaRel.SaveAndLoad
{
    public class MovieDirectorProjectJsonFile : VisionFileJsonSerialized
    {
        public const string FileName = "project.json";

        [NonSerialized]
        private MovieDirectorProject project;

        private PeldaRelEditor Editor => PeldaRelEditor.Editor;

        /// <summary>
        /// Always false, so this entry never reports unsaved changes on its own.
        /// </summary>
        public override bool MarkAsDirty => false;

        public MovieDirectorProjectJsonFile()
        {
            this.Name = "project";
            this.Extension = ".json";
            this.project = new MovieDirectorProject();
            // This registration also runs for instances made by Temp, before Temp puts in its own
            // project.
            PeldaRelEditor.Editor.SaveAndLoad.OnCreateNewProejct(this);
        }

        public override void CopyThisTo(Stream s)
        {
            CopyObjectTo(project, s);
        }

        public override void Flush(SaveWorkCacheAsync saveWorkCacheAsync = null)
        {
            project.SaveFlush();
            string jsonString = VisionHelper.ToJson(project, false);
            File.WriteAllText(Path, jsonString);
        }

        public override List<string> ListDependence() => new List<string>();

        public override void ReadFile(string filename)
        {
            // Names that do not exist as given are treated as relative to the cache root folder.
            if (!File.Exists(filename))
            {
                filename = System.IO.Path.Combine(Editor.cache.Root.Path, filename);
            }

            if (File.Exists(filename))
            {
                var str = File.ReadAllText(filename);
                onReadFromJson(str);
            }
            else
            {
                // When no file is found, a default project is used, and its JSON is written to the
                // cache root under FileName so that later reads will find it.
                project = new MovieDirectorProject();
                var json = VisionHelper.ToJson(project, false);
                File.WriteAllText(System.IO.Path.Combine(Editor.cache.Root.Path, FileName), json);
            }
        }

        internal void ReadRenderSettings()
        {
            this.project.Environment = LocalizedRenderSetting.ReadFromCurrentRenderSetting();
        }

        protected override void onReadFromJson(string json)
        {
            project = LitJson.JsonMapper.ToObject<MovieDirectorProject>(json);
        }

        internal MovieDirectorProject GetProject()
        {
            return this.project;
        }

        internal static MovieDirectorProjectJsonFile Temp(MovieDirectorProject proj)
        {
            return new MovieDirectorProjectJsonFile() { project = proj };
        }
    }
}
