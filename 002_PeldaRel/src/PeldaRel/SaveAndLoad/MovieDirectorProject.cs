/*
 * Holds the project-level data that is stored as project.json: editor version, output config, the
 * main light, a copy of Unity's global RenderSettings, and the background music clips with their
 * volume, loop and fade values. The constructor fills in defaults and takes render settings from
 * the scene that is active at that moment. SaveFlush must run before serialization, because it
 * pulls the version, the capture length, the main light and the render settings from live editor
 * state. The background music members are plain field writes and list operations with no checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldaRel.SaveAndLoad
{
    /// <summary>
    /// A plain field-by-field copy of RenderSettings values, so they can be serialized with the
    /// project. Since it is a struct, assigning it copies every field.
    /// </summary>
    public struct LocalizedRenderSetting{
        public float haloStrength;
        public int defaultReflectionResolution;
        public UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode;
        public int reflectionBounces;
        public float reflectionIntensity;
        public Color subtractiveShadowColor;
        public float flareStrength;
        public Color ambientLight;
        public Color ambientGroundColor;
        public Color ambientEquatorColor;
        public Color ambientSkyColor;
        public UnityEngine.Rendering.AmbientMode ambientMode;
        public float fogDensity;
        public Color fogColor;
        public FogMode fogMode;
        public float fogEndDistance;
        public float fogStartDistance;
        public bool fog;
        public float ambientIntensity;
        public float flareFadeSpeed;

        /// <summary>
        /// Each value is read from the static RenderSettings at call time. Nothing in this struct
        /// writes them back.
        /// </summary>
        public static LocalizedRenderSetting ReadFromCurrentRenderSetting()
        {
            return new LocalizedRenderSetting()
            {
                haloStrength = RenderSettings.haloStrength,
                defaultReflectionResolution = RenderSettings.defaultReflectionResolution,
                defaultReflectionMode = RenderSettings.defaultReflectionMode,
                reflectionBounces = RenderSettings.reflectionBounces,
                reflectionIntensity= RenderSettings.reflectionIntensity,
                subtractiveShadowColor = RenderSettings.subtractiveShadowColor,
                flareStrength= RenderSettings.flareStrength,
                ambientLight = RenderSettings.ambientLight,
                ambientGroundColor= RenderSettings.ambientGroundColor,
                ambientEquatorColor= RenderSettings.ambientEquatorColor,
                ambientSkyColor= RenderSettings.ambientSkyColor,
                ambientMode= RenderSettings.ambientMode,
                fogDensity= RenderSettings.fogDensity,
                fogColor= RenderSettings.fogColor,
                fogMode= RenderSettings.fogMode,
                fogEndDistance= RenderSettings.fogEndDistance,
                fogStartDistance= RenderSettings.fogStartDistance,
                fog= RenderSettings.fog,
                ambientIntensity= RenderSettings.ambientIntensity,
                flareFadeSpeed= RenderSettings.flareFadeSpeed,
            };
        }

    }
    public class MovieDirectorProject
    {
        public string EditorVersion;

        public MovieDirectorProjectConfig Config;

        public LightingData GlobalLighting;

        public LocalizedRenderSetting Environment;

        /// <summary>
        /// Initialized inline so that a new project starts with an empty list instead of null.
        /// </summary>
        public List<BackgroundMusicClip> bgmAudios = new List<BackgroundMusicClip>();

        /// <summary>
        /// 保存的是音量百分比 0.5( 0.5f * 100 )
        /// </summary>
        public float bgmVolume = 0.5f;
        public bool bgmLoop = true;
        public float bgmFadeIn = 1f;

        public float bgmFadeOut = 1f;
        public MovieDirectorProject()
        {
            // Replaces the config defaults with a maxCaptureLength of 30 instead of the class
            // default of 10. The 16:9 ratio is the same as the class default, and Width and Height
            // keep 1920 by 1080.
            this.Config = new MovieDirectorProjectConfig() { AspectRatioHeight = 9, AspectRatioWidth = 16, maxCaptureLength = 30 };
            this.GlobalLighting = new LightingData();
            this.Environment = LocalizedRenderSetting.ReadFromCurrentRenderSetting();
        }

        internal void SaveFlush()
        {
            this.EditorVersion = BuildInfo.GetVersionInfo();
            // Copies the player's current capture limit into the config, so the saved value
            // follows whatever was last set there.
            this.Config.maxCaptureLength = Player.CaptureMaxLength;
            // Requires a loaded editor whose LightingModule has a MainLight, so this can only run
            // while the editor is up.
            var light = PeldaRelEditor.Editor.LightingModule.MainLight;
            this.GlobalLighting.light = LightData.FromLight(light);
            // The light's settings and its transform are stored separately, in two fields of
            // GlobalLighting.
            this.GlobalLighting.transform = TransformData.FromTransform(light.transform);
            this.Environment = LocalizedRenderSetting.ReadFromCurrentRenderSetting();
        }
        //背景音乐:
        // 设置背景音乐音量
        internal void SetBackGroundMusicVolume(float volume)
        {
            // Stored as given, with no clamping. Per the field's comment it is a fraction, where
            // 0.5 means 50 percent.
            this.bgmVolume = volume;
        }
        internal float GetBackGroundMusicVolume()
        {
            return this.bgmVolume;
        }

        internal void SetLoopBgm(bool value)
        {
            this.bgmLoop = value;
        }

        internal void SetFadeOut(float t)
        {
            this.bgmFadeOut = t;
        }

        /// <summary>
        /// 添加背景音乐
        /// </summary>
        /// <param name="clip"></param>
        public void AddBgm(BackgroundMusicClip clip)
        {
            // Duplicates are allowed. RemoveBgm removes only the first matching entry.
            this.bgmAudios.Add(clip);
        }
        public void RemoveBgm(BackgroundMusicClip clip)
        {
            this.bgmAudios.Remove(clip);
        }

        internal void SetFadeIn(float t)
        {
            this.bgmFadeIn = t;
        }

        public void ClearAllBgm()
        {
            this.bgmAudios.Clear(); ;
        }

    }
    /// <summary>
    /// Output settings. Width and Height are kept apart from the aspect ratio fields, and no code
    /// here keeps the two in agreement.
    /// </summary>
    public class MovieDirectorProjectConfig
    {
        public int AspectRatioWidth = 16;
        public int AspectRatioHeight = 9;
        public int Width = 1920;
        public int Height = 1080;
        /// <summary>
        /// 同WinPlayer的导出配置
        /// <para>整个动画时间超过这个值时提醒制作者是否继续导出</para>
        /// </summary>
        public int maxCaptureLength = 10;
    }
}
