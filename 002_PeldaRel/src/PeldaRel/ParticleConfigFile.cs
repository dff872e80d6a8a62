/*
 * Links a particle effect in the scene to its source resource so it can be saved. Renew copies the
 * effect's source content as JSON, along with its display name, source hash and clip. CreateFrom
 * rebuilds an instance from a JSON file, taking Name and Extension from the file path rather than
 * the JSON. ReadFile and onReadFromJson do nothing, and MarkAsDirty is always false.
 */
using LitJson;
using QualaDex;
using Vision.MovieDirector;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace PeldaRel
{
    internal class ParticleConfigFile : VisionFileJsonSerialized
    {
        public string origin;
        public string DisplayName;
        public string md5;

        public ParticleClip particleClip;

        public ParticleConfigFile()
        {
        }

        public ParticleConfigFile(SFXBehaviourParticleSystem sfx)
        {
            // Name starts as the scene object's name; Renew later replaces it with particle_
            // followed by the clip's ObjectID.
            Name = sfx.name;
            this.Extension = ".vfx";
        }

        public override bool MarkAsDirty => false;

        public override void ReadFile(string filename)
        {
        }

        protected override void onReadFromJson(string json)
        {
        }

        public override List<string> ListDependence()
        {
            EvravelDebug.Tips("fx needs : " + md5);
            // The single dependency is md5, which Renew fills from the clip's LinkedMD5 when the
            // source content has none.
            return new List<string>() { md5 };
        }

        public void Renew(SFXBehaviourParticleSystem sfx)
        {
            var content = sfx.SourceContent;
            this.origin = VisionHelper.ToJson(content);
            this.DisplayName = content.DisplayName;
            this.md5 = content.Source;
            this.Name = "particle_" + sfx.Clip.ObjectID;
            this.particleClip = sfx.Clip;
            if (string.IsNullOrEmpty(this.md5))
            {
                this.md5 = sfx.Clip.LinkedMD5;
            }
        }

        internal static ParticleConfigFile CreateFrom(string fileName)
        {
            // Name and Extension are overwritten from the path: fx/particle_12.vfx gives Name
            // particle_12 and Extension .vfx.
            var b = VisionHelper.ToObject<ParticleConfigFile>(File.ReadAllText(fileName));
            var e = System.IO.Path.GetExtension(fileName);
            var n = System.IO.Path.GetFileNameWithoutExtension(fileName);
            b.Name = n;
            b.Extension = e;
            return b;
        }
    }
}
