/*
 * Restores legacy timeline content from files named tl_content_*. The JSON goes into a private
 * profile holding sound and particle arrays, which are passed to the audio and effects modules.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using Vision.MovieDirector;
using static PeldaRelEditor;

/// <summary>
/// 恢复旧的时间轴事件到新版中的方式
/// </summary>
public class FileHandlerTimelineContent : IFileHandlerFullName
{
    public const string prefix = "tl_content_";

    public bool CanHandle(string fileName)
    {
        if (string.IsNullOrEmpty(fileName)) return false;
        FileInfo fi = new FileInfo(fileName);
        // Unlike name-only checks, FileInfo requires the file to exist on disk, so a matching name
        // for an absent file returns false.
        return fi.Exists && fi.Name.StartsWith(prefix);
    }

    public VisionFile Generate(string fileName)
    {
        // Created beforehand so that if parsing throws, the error is logged and an empty profile
        // is still used. Both of its arrays are then null when handed to the restore calls.
        var obsolete = new ObsoleteContentProfile();
        try
        {
            obsolete = JsonMapper.ToObject<ObsoleteContentProfile>(File.ReadAllText(fileName));
        }
        catch (Exception)
        {
            EvravelDebug.LogError("转换旧的时间轴内容到列表失败");
        }
        EvravelDebug.Tips("处理一个旧版的时间轴");
        Editor.AudioModule.RestoreAudios(obsolete.Sounds);
        Editor.FxModule.RestoreFxs(obsolete.Particles);
        return obsolete;
    }

    /// <summary>
    /// Serves only as a deserialization target; its stream members all throw
    /// NotImplementedException.
    /// </summary>
    class ObsoleteContentProfile : VisionFile
    {
        public SoundClip[] Sounds;
        public PeldaRel.ParticleClip[] Particles;

        public override void CopyThisTo(Stream s)
        {
            throw new NotImplementedException();
        }

        public override List<string> ListDependence()
        {
            throw new NotImplementedException();
        }

        public override void ReadFrom(Stream s)
        {
            throw new NotImplementedException();
        }
    }

}
