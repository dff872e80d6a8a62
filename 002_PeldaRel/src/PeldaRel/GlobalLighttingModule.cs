/*
 * Owns the scene's directional sun and the trilight ambient colours, and keeps them in step with
 * editable data. GlobalLightingBehaviour builds the sun under the lighting root and applies whole
 * LightingData snapshots through undoable history records. GlobalLighttingModule holds the
 * settings data and registers a hash of it with DataStatusMonitor. When the value-changed callback
 * fires, the next UpdateModule pushes the data to the sun and to RenderSettings. Ambient changes
 * from a LocalizedRenderSetting also go through history, then RenderSettings is copied back into
 * the ambient data.
 */
using PeldaRel.Timelines.Data;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

using PeldaRel.Datas;
using PeldaRel.Module.Core;
using PeldaRel.SaveAndLoad;

namespace PeldaRel
{
    internal class GlobalLightingBehaviour : MonoBehaviour
    {
        public Light MainLight;

        /// <summary>
        /// Snapshots the given light and the current sun. The record's redo applies the new
        /// snapshot and its undo applies the old one, and the immediate Redo makes the change take
        /// effect now.
        /// </summary>
        internal void CopyLight(Light light)
        {
            var neo_data = new LightingData();
            var old_data = new LightingData();

            neo_data.light.ReadFromLight(light);
            old_data.light.ReadFromLight(MainLight);

            neo_data.transform = TransformData.FromTransform(light.transform);
            old_data.transform = TransformData.FromTransform(MainLight.transform);

            PeldaRelEditor.Editor.History.CreateRecord(this, old_data, neo_data,
                rec => SetLightData(rec.NewState as LightingData),
                rec => SetLightData(rec.OldState as LightingData))
                .Redo();
        }

        private bool SetLightData(LightingData dat)
        {
            var lightData = dat.light;
            this.MainLight.color = lightData.color;
            this.MainLight.type = lightData.type;
            this.MainLight.intensity = lightData.intensity;
            // The shadow type is not taken from the data; it is always set to Soft.
            this.MainLight.shadows = LightShadows.Soft;
            this.MainLight.shadowStrength = lightData.shadowStrength;
            this.MainLight.shadowBias = lightData.shadowBias;
            this.MainLight.shadowNormalBias = lightData.shadowNormalBias;
            this.MainLight.shadowNearPlane = lightData.shadowNearPlane;
            dat.transform.WriteToTransform(this.MainLight.transform);
            // Returns true for the history callbacks.
            return true;
        }

        /// <summary>
        /// Returns null without creating anything when LightingRoot is not loaded.
        /// </summary>
        public static GlobalLightingBehaviour Init()
        {
            var root = PeldaRelEditor.Editor.SceneRoot.LightingRoot;
            if (!root) { Debug.LogError("NOT ROOT LOADED"); return null; };
            GameObject g = new GameObject("[Global-Lighting]");
            g.transform.SetParent(root.transform);
            GameObject go = new GameObject("Sun");
            go.transform.SetParent(g.transform);
            Light newLight = go.gameObject.AddComponent<Light>();
            newLight.type = LightType.Directional;

            var neoBehaviour = g.AddComponent<GlobalLightingBehaviour>();
            neoBehaviour.MainLight = newLight;

            // The new directional light becomes RenderSettings.sun; the behaviour sits on the
            // parent object and the light on its "Sun" child.
            RenderSettings.sun = newLight;

            return neoBehaviour;
        }
    }
    /// <summary>
    /// Preserve keeps Unity's managed code stripping from removing this class.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class GlobalLighttingModule : EditorModule
    {
        private GlobalLightingBehaviour main;

        public Light MainLight => main.MainLight;

        public GlobalLightingProperty GI => gi;
        public AmbientLightingProperty AL => al;


        private GlobalLightingProperty gi;
        private AmbientLightingProperty al;

        public GlobalLighttingModule()
        {
            this.GL_Data = new GlobalLightingSettingData();
            this.AL_Data = new AmbientLighting();
            // The properties are handed the same data objects that the module reads in
            // reloadLightingData and ComputeLigthValues.
            this.gi = new GlobalLightingProperty(this.GL_Data, this.GetLighttingPresets());
            this.al = new AmbientLightingProperty(this.AL_Data);
            main = GlobalLightingBehaviour.Init();
            // GlobalLightingBehaviour.Init needs SceneRoot.LightingRoot to exist at construction
            // time.
            RenderSettings.ambientMode = AmbientMode.Trilight;
            PeldaRel.Common.DataStatusMonitor.Monitoring(this.ComputeLigthValues, this.OnlightingValueChanged);
        }


        public override void UpdateModule()
        {
            // The flag is cleared before reloading, so each change signal applies lighting and
            // ambient data once.
            if (this.lightValueChanged)
            {
                this.lightValueChanged = false;
                this.reloadLightingData();
                this.ReloadAmbientLightData();
            }
        }

        private GlobalLightingSettingData GL_Data;
        private AmbientLighting AL_Data;

        /// <summary>
        /// Starts true, so the first UpdateModule applies the initial data even before any change
        /// is reported.
        /// </summary>
        private bool lightValueChanged = true;

        /// <summary>
        /// Folds seven values into one long: angle, size, intensity, the main light colour and the
        /// three ambient colours. Edits to any other setting are not part of this input.
        /// </summary>
        private long ComputeLigthValues()
        {
            return
                MixHashUtil.MixHash
                (
                MixHashUtil.MixHash
                (
                MixHashUtil.MixHash
                (
                    MixHashUtil.MixHash
                    (
                    MixHashUtil.MixHash(MixHashUtil.MixHash(GL_Data.angle, this.GL_Data.size), this.GL_Data.intensity),
                    this.GL_Data.mainLight),
                    this.AL_Data.ambientEquatorColor),
                    this.AL_Data.ambientGroundColor),
                    this.AL_Data.ambientSkyColor);
        }
        private void OnlightingValueChanged()
        {
            this.lightValueChanged = true;
        }

        public List<GlobalLightingSettingData> GetLighttingPresets()
        {
            var tempList = new List<GlobalLightingSettingData>();
            return tempList;
        }
        List<Light> lights;

        /// <summary>
        /// size is reset to 1 so that intensity * size in reloadLightingData gives back the copied
        /// intensity; angle is left as it was.
        /// </summary>
        internal void CopyLight(Light light)
        {
            this.main.CopyLight(light);
            this.GL_Data.intensity = light.intensity;
            this.GL_Data.mainLight = light.color;
            this.GL_Data.size = 1;
            PeldaRelEditor.Editor.PropertiesDrawer.Provider = null;
        }

        public void ReloadLightingData()
        {
            reloadLightingData();
        }

        /// <summary>
        /// Sets the change flag, so the next UpdateModule also reapplies ambient colours;
        /// lightingDataMarkChanged only applies the sun now.
        /// </summary>
        public void lightingDataCommitChanged()
        {
            this.OnlightingValueChanged();
            reloadLightingData();
        }

        public void lightingDataMarkChanged()
        {
            reloadLightingData();
        }

        /// <summary>
        /// Example: intensity 1.2 and size 0.5 give 0.6. The rotation takes X from angle, with Y
        /// fixed at -30 and Z at 0.
        /// </summary>
        private void reloadLightingData()
        {
            var light = this.MainLight;
            light.color = this.GL_Data.mainLight;
            light.intensity = this.GL_Data.intensity * this.GL_Data.size;
            this.MainLight.transform.eulerAngles = new Vector3(this.GL_Data.angle, -30f, 0f);
        }

        /// <summary>
        /// Only logs; the project argument is not read.
        /// </summary>
        public void UpdateLightSetting(MovieDirectorProjectJsonFile project)
        {
            EvravelDebug.Log("工程文件重新加载了,重新加载一下光源信息:", "red");
        }

        /// <summary>
        /// Applies the given colours without touching AL_Data. Trilight mode is set so that the
        /// sky, equator and ground colours all take effect.
        /// </summary>
        internal static void UpdateAmbientLight(AmbientLighting value)
        {
            RenderSettings.ambientMode = AmbientMode.Trilight;
            RenderSettings.ambientGroundColor = value.ambientGroundColor;
            RenderSettings.ambientSkyColor = value.ambientSkyColor;
            RenderSettings.ambientEquatorColor = value.ambientEquatorColor;
        }

        public void ReloadAmbientLightData()
        {
            RenderSettings.ambientMode = AmbientMode.Trilight;
            RenderSettings.ambientGroundColor = this.AL_Data.ambientGroundColor;
            RenderSettings.ambientSkyColor = this.AL_Data.ambientSkyColor;
            RenderSettings.ambientEquatorColor = this.AL_Data.ambientEquatorColor;
        }


        internal void UpdateEnvironmentLightSetting(LocalizedRenderSetting environment)
        {
            // The current RenderSettings colours become the undo state.
            var oldSetting = new LocalizedRenderSetting()
            {
                ambientGroundColor = RenderSettings.ambientGroundColor,
                ambientSkyColor = RenderSettings.ambientSkyColor,
                ambientEquatorColor = RenderSettings.ambientEquatorColor
            };
            PeldaRelEditor.Editor.History.CreateRecord(this, oldSetting, environment,
                (rec) => syncGlobalEnvSetting(rec, (LocalizedRenderSetting)rec.NewState),
                (rec) => syncGlobalEnvSetting(rec, (LocalizedRenderSetting)rec.OldState)
                ).Redo();
        }

        private bool syncGlobalEnvSetting(CalraRio.Unity.Record rec, LocalizedRenderSetting set)
        {
            RenderSettings.ambientMode = AmbientMode.Trilight;
            RenderSettings.ambientGroundColor = set.ambientGroundColor;
            RenderSettings.ambientSkyColor = set.ambientSkyColor;
            RenderSettings.ambientEquatorColor = set.ambientEquatorColor;
            // The panel refresh runs through Program.SafeRun with the given error message.
            Program.SafeRun(RefreshProperptiesPanel, "安全运行的时候发生了错误");
            return true;
        }

        private void RefreshProperptiesPanel()
        {
            // Copies back whatever undo or redo applied, so AL_Data matches RenderSettings; these
            // colours are also part of the monitored hash input.
            this.AL_Data.ambientGroundColor = RenderSettings.ambientGroundColor;
            this.AL_Data.ambientSkyColor = RenderSettings.ambientSkyColor;
            this.AL_Data.ambientEquatorColor = RenderSettings.ambientEquatorColor;
            Editor.PropertiesDrawer.Provider = null;
        }

        /// <summary>
        /// Every registered light gets soft shadows, including the sun. The sun is never added to
        /// the list, and a light registered twice appears twice.
        /// </summary>
        internal void RegisterLevelLight(Light light)
        {
            light.shadows = LightShadows.Soft;
            if (lights == null) lights = new List<Light>();
            if (this.MainLight != light)
            {
                lights.Add(light);
            }
        }
    }
}
