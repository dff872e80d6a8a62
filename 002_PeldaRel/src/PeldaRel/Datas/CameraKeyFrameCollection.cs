/*
 * Stores the camera keyframes as one JSON array in a file named CameraGroups.json. CopyThisTo
 * serialises the flags list as UTF-8, ReadFrom parses it back into a new list, and the file
 * declares no dependencies.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Vision.MovieDirector;
using PeldaRel.Common;
using UnityEngine;
using UnityEngine.Events;
using static PeldaRelEditor;

namespace PeldaRel.Datas
{
    /// <summary>
    /// 摄像机帧集合
    /// </summary>
    public class CameraKeyFrameCollection : VisionFile
    {
        const string fileName = "CameraGroups";
        const string fileType = ".json";

        public CameraKeyFrameCollection()
        {
            Name = fileName + fileType;
        }

        public List<CameraFrame> flags = new List<CameraFrame>();

        public override void CopyThisTo(Stream s)
        {

            string ja = VisionHelper.ToJson(flags, false);
            var jbts = UTF8Encoding.UTF8.GetBytes(ja);
            s.Write(jbts, 0, jbts.Length);
        }

        public override List<string> ListDependence()
        {
            return new List<string>();
        }

        public override void ReadFrom(Stream s)
        {
            // Reads the whole stream from its start, whatever its current position, so a caller
            // need not rewind it first.
            var len = (int)s.Length;
            s.Position = 0;
            var data = new byte[len];
            s.Read(data, 0, len);
            var json = UTF8Encoding.UTF8.GetString(data);
            // The parsed array is wrapped in a new list, replacing any frames held before.
            var _flags = LitJson.JsonMapper.ToObject<CameraFrame[]>(json);
            flags = new List<CameraFrame>(_flags);
        }
    }
    
}
