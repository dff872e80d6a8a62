/*
 * Holds editor preferences of two kinds. Most are plain fields and auto-properties whose defaults
 * live only in memory. The bool properties that go through the private string indexer instead read
 * and write AM3D.Config on every access. The indexer routes through gets and sets, which log and
 * swallow any exception, including AM3D.Config still being null. A failed read therefore yields an
 * empty string, and the getter falls back to its default. CreateDetault builds a fresh instance
 * seeded from the editor camera and the playback time when those exist.
 */
using System;
using QualaDex.Serializable;
using UnityEngine;

namespace PeldaRel
{
    public class EditorSetting
    {
        public bool CanselectLockItem { get; internal set; } = true;
        public bool ShowOutlineWhileItemLocked { get; internal set; } = true;
        public Vector3 CameraPosition;
        public Quaternion CameraRotation;
        public float TimelineTime;
        public CameraFlag QuickCreateCameraDefaultFlag { get; internal set; } = CameraFlag.Roaming;
        public bool Autologin { get; internal set; } = true;
        public float TimelineClipMiniwidth { get; set; } = 8;
        public float MaxRAMUsageTotalRate { get; internal set; } = 0.5f;
        public UnityEngine.AudioType CustomEditorAudioType { get; internal set; } = AudioType.MPEG;

        /// <summary>
        /// 6 GiB minus 2 bytes: 6 × 1024³ − 2 = 6,442,450,942. The L makes the product long; in int
        /// it would overflow.
        /// </summary>
        public long MaxRAMUsageTotal { get; set; } = 6 * 1024L * 1024 * 1024 - 2;
        public FFmpegWrapper.AudioFormat DefaultTTSConfigFormat { get; internal set; } = FFmpegWrapper.AudioFormat.Mp3;
        public UnityEngine.AudioType DefaultTTSConfigFormatUnity { get; internal set; } = AudioType.MPEG;

        internal float MinimalValueOfEditorWidth = 50;

        /// <summary>
        /// Keys are the property names. Values are stored as bool.ToString() text ("True" or
        /// "False"), which bool.TryParse reads back.
        /// </summary>
        private string this[string k]
        {
            get => gets(k);
            set => sets(k, value);
        }

        static string gets(string key)
        {
            try
            {
                return AM3D.Config.Read(key);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                // An empty string fails bool.TryParse, so every config-backed getter then returns
                // its default.
                return "";
            }
        }

        static void sets(string key, string value)
        {
            try
            {
                AM3D.Config.Write(key, value);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        public bool PathPreviewAgentVisible { get; internal set; }
        public bool PathPreviewAgentIndexVisible { get; internal set; }
        public bool DisplayTimelineMenu_RoleTransform { get; internal set; }
        public bool NotlockedObjectSelectedFirst { get; internal set; }
        public bool HideTimelineHandleWhileCreateCameraIconEnabled { get; internal set; }
        public bool KeepSceneLightWhileSceneLoaded { get; set; }

        public bool ShowOpenForumButton { get; internal set; }

        /// <summary>
        /// This getter and the ones below return false when the stored text is missing or not a
        /// boolean; only AskViewAlignWhenSceneLoaded falls back to true.
        /// </summary>
        public bool ignoreShowClearStageNotificateOnLoadStage
        {
            get
            {
                bool t;
                if (bool.TryParse(this["ignoreShowClearStageNotificateOnLoadStage"], out t))
                {
                    return t;
                }
                return false;
            }
            internal set => this["ignoreShowClearStageNotificateOnLoadStage"] = value.ToString();
        }

        public bool ClearStageOnLoadStage
        {
            get
            {
                bool t;
                if (bool.TryParse(this["ClearStageOnLoadStage"], out t))
                {
                    return t;
                }
                return false;
            }
            internal set => this["ClearStageOnLoadStage"] = value.ToString();
        }

        public bool AutoConfigSubtitleWhileTTSGen
        {
            get
            {
                bool t;
                if (bool.TryParse(this["AutoConfigSubtitleWhileTTSGen"], out t))
                {
                    return t;
                }
                return false;
            }
            internal set => this["AutoConfigSubtitleWhileTTSGen"] = value.ToString();
        }

        public bool AllowDrop3DOntheGround
        {
            get
            {
                bool t;
                if (bool.TryParse(this["AllowDrop3DOntheGround"], out t))
                {
                    return t;
                }
                return false;
            }
            set => this["AllowDrop3DOntheGround"] = value.ToString();
        }

        public bool AskViewAlignWhenSceneLoadedDefaultVal
        {
            get
            {
                bool t;
                if (bool.TryParse(this["AskViewAlignWhenSceneLoadedDefaultVal"], out t))
                {
                    return t;
                }
                return false;
            }
            internal set => this["AskViewAlignWhenSceneLoadedDefaultVal"] = value.ToString();
        }

        public bool AskViewAlignWhenSceneLoaded
        {
            get
            {
                bool t;
                if (bool.TryParse(this["AskViewAlignWhenSceneLoaded"], out t))
                {
                    return t;
                }
                // Missing or unreadable values read as true here, unlike the neighbouring
                // settings.
                return true;
            }
            internal set => this["AskViewAlignWhenSceneLoaded"] = value.ToString();
        }

        /// <summary>
        /// These plain fields never go through the indexer, so they are not written to AM3D.Config.
        /// </summary>
        public bool Role_AddMotionWhileCreatePath;
        public bool Role_AddMotionWhileCreatePath_DialogIgnore;
        public bool UsingSystemFontOs { get; internal set; }

        /// <summary>
        /// The resolution drop-down's choice: the window's full size (0 until one is chosen) and the UI
        /// scale, applied again when the home page first starts.
        /// </summary>
        public int ResolutionWidth, ResolutionHeight;
        public float UIScale = 1;

        /// <summary>
        /// If the editor is ready but has no camera, the camera fields keep struct defaults: a zero
        /// vector and an all-zero quaternion, not identity as in the not-ready branch. TimelineTime
        /// stays 0 when Player.Time is null.
        /// </summary>
        internal static EditorSetting CreateDetault()
        {
            var tar = new EditorSetting();
            EvravelDebug.TipsWarning("此处是必然为空的呀, 设置必然不存在");
            if (PeldaRelEditor.isEditorReady)
            {
                // The null-conditional chain plus Unity's bool conversion treat a missing or
                // destroyed camera alike, so either case skips the copy.
                var camera = PeldaRelEditor.Editor?.CameraModule?.EditorCamera;
                if (camera)
                {
                    tar.CameraPosition = camera.transform.position;
                    tar.CameraRotation = camera.transform.rotation;
                }
            }
            else
            {
                tar.CameraPosition = Vector3.zero;
                tar.CameraRotation = Quaternion.identity;
            }

            if (Player.Time != null)
            {
                tar.TimelineTime = Player.Time.time;
            }
            return tar;
        }

    }
}
