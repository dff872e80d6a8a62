/*
 * Holds the files that make up one saved snapshot as a serializable struct. YamlDotNet writes out
 * every field except Scene, which carries YamlIgnore. ToString builds a multi-line summary: the
 * names of the generic and TTS audio files, a presence marker for each of the four single files,
 * the filter count and the dependency count. Null entries in files are counted and reported
 * through EvravelDebug.LogError instead of being listed.
 */
using System;
using Vision.MovieDirector;
using YamlDotNet.Serialization;

namespace Assets.Core.PeldaRel.Module.SaveAndLoad
{
    [Serializable]
    public struct SaveSchematic
    {
        public VisionFile[] files;
        [YamlIgnore]
        public VisionScene Scene;
        public string[] Dependence;
        public VisionFile[] TTSAudios;
        public VisionFile Levelart;
        public VisionFile StaticScene;
        public VisionFile SrtSetting;
        public VisionFile Skybox;
        public VisionFile[] Filters;
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendLine("peldarel save snap shcematic");
            builder.AppendLine("generic files");
            // Null slots in files are skipped in the listing and counted here.
            int nullcount = 0;
            if (files != null && files.Length != 0)
            {
                foreach (var item in files)
                {
                    if (item == null)
                    {
                        nullcount++;
                        continue;
                    }
                    builder.AppendLine("\t-" + item.NameWithExtension);
                }
            }
            // The tab-dash marker is appended only when no null entry was found, so it also
            // follows a non-empty list.
            if (nullcount != 0)
            {
                EvravelDebug.LogError($"遇到:{nullcount}个空白的文件, 这是不正确的");
            }
            else
            {
                builder.AppendLine("\t--");
            }
            builder.AppendLine("ttsaudios");
            if (TTSAudios != null && TTSAudios.Length != 0)
            {
                foreach (var item in TTSAudios)
                {
                    builder.AppendLine("\t-" + item.NameWithExtension);
                }
            }
            else
            {
                builder.AppendLine("\t--");
            }

            // Each single file shows a check mark when assigned, otherwise the other character.
            builder.AppendLine($"Levelart ? :{(Levelart != null ? '√' : '无')}");
            builder.AppendLine($"StaticScene ? :{(StaticScene != null ? '√' : '无')}");
            builder.AppendLine($"SrtSetting ? :{(SrtSetting != null ? '√' : '无')}");
            builder.AppendLine($"Skybox ? :{(Skybox != null ? '√' : '无')}");
            builder.AppendLine($"Filters ? :" + (Filters != null ? $"{Filters.Length}个" : "无"));
            // When Dependence is null, the null-conditional leaves the count blank instead of
            // printing zero.
            builder.AppendLine($"依赖项目: {Dependence?.Length} 个");
            return builder.ToString();
        }
    }
}
