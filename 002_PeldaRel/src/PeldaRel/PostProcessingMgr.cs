/*
 * Keeps the scene's single post-processing filter. SetVolume only records a profile and raises a
 * flag; the next UpdateModule applies it to the scene volume and refreshes the properties panel.
 * As a properties provider it offers a weight field and a clear button, but only while a profile
 * is active. Filter files are tracked by path in lastFilterFile, which GetFilterList turns into a
 * FilterConfigFile entry whose dependency is the resolved md5.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Vision.MovieDirector;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
using static PeldaRelEditor;
using Properties_Function = PeldaRel.Properties.Property_Function;

namespace PeldaRel
{
    internal class PostProcessingMgr : PeldaRel.Module.Core.EditorModule, IPropertiesProvider
    {
        /// <summary>
        /// The change is deferred, so several SetVolume calls between updates apply only the last
        /// profile.
        /// </summary>
        private bool isFilterChanged = false;
        private PostProcessProfile lastActived;
        private Properties_Function clearButton;
        private PeldaRel.Properties.Property_FloatRange weight;

        public object TargetObject => this;

        public IProperty[] Properties => get_post_processing_properties();

        public string PropertyPanelName => "post processing editor";

        public override void UpdateModule()
        {
            if (isFilterChanged)
            {
                RenewFilter();
            }
        }

        /// <summary>
        /// Only the first profile is used; an empty array throws IndexOutOfRangeException.
        /// </summary>
        public void SetDropSelectVolume(PostProcessProfile[] obj)
        {
            SetVolume(obj[0]);
        }

        /// <summary>
        /// A null profile deactivates the volume on the next update, and clearing the path makes
        /// GetFilterList return no entries.
        /// </summary>
        public void ClearFilter()
        {
            SetVolume(null);
            SetReserveFile(string.Empty);
        }

        public void SetVolume(PostProcessProfile obj)
        {
            isFilterChanged = true;
            lastActived = obj;
        }

        /// <summary>
        /// The path is recorded even when no "filter" loader is found and nothing is loaded.
        /// </summary>
        public void LoadMainFilterFile(string file, string title)
        {
            if (Editor.SceneEditor.TryGetLoader("filter", out var loader))
            {
                (loader as PeldaRel.ResourceLoader.PostProcessingFilterLoader).BeginLoadFilterFromFile(file, title);
            }
            SetReserveFile(file);
        }

        public void SetReserveFile(string file)
        {
            lastFilterFile = file;
        }

        public PostProcessProfile GetVolume()
        {
            return lastActived;
        }


        /// <summary>
        /// Both properties are created on the first call and reused after that. The weight field
        /// takes its starting value from the volume weight only at that moment.
        /// </summary>
        private IProperty[] get_post_processing_properties()
        {
            // With no active profile the panel gets no properties.
            if(lastActived == null)
            {
                return new IProperty[] { };
            }
            if (weight == null)
            {
                weight = new PeldaRel.Properties.Property_FloatRange("权重", NumberFieldType.Decimal, 0, 100, 50, GetFilterWeight());
                weight.SetRange(0, 1, 0.5f);
                weight.onValueChagned.AddListener(SetFilterWeight);
            }
            if (clearButton == null)
            {
                clearButton = new Properties_Function("删除渲染滤镜", ClearPostProcessing);
            }
            return new IProperty[] { clearButton, weight };
        }

        private float GetFilterWeight()
        {
            return Editor.SceneRoot.VisualEffectPPV.weight;
        }

        private void SetFilterWeight(float filterWeight)
        {
            Editor.SceneRoot.VisualEffectPPV.weight = filterWeight;
        }

        private void ClearPostProcessing()
        {
            ClearFilter();
        }

        /// <summary>
        /// The flag is cleared first. A null profile sets the volume's GameObject inactive before
        /// its profile is set to null.
        /// </summary>
        private void RenewFilter()
        {
            isFilterChanged = false;
            var ppv = Editor.SceneRoot.VisualEffectPPV;
            ppv.gameObject.SetActive(lastActived != null);
            ppv.profile = lastActived;
            Editor.PropertiesDrawer.RefreshPanel();
        }

        public void OnActivePropertiesPanel()
        {

        }

        public void OnDeactivedPropertiesPanel()
        {

        }
        /// <summary>
        /// Path of the last loaded filter file; empty means no filter entry is produced.
        /// </summary>
        string lastFilterFile = string.Empty;

        /// <summary>
        /// Reads the md5 and filterName keys from the JSON. The md5 is resolved to a stored file
        /// and that file is loaded, which also records its path. The returned entry is always named
        /// GlobalFilter.filter.json.
        /// </summary>
        internal VisionFile ProcessFilterFile(string filename)
        {
            string fileContet = File.ReadAllText(filename);
            var obj = VisionHelper.ToObject(fileContet);
            var md5 = (string)obj["md5"];
            var name = (string)obj["filterName"];
            var filterInfo = new FilterConfigFile();
            filterInfo.md5 = md5;
            filterInfo.filterName = name;
            filterInfo.Name = "GlobalFilter.filter.json";
            PeldaRel.Common.AssetDatabase.CurrentScene.tryGetResource(md5, out var _, out var location);
            LoadMainFilterFile(location, name);
            return filterInfo;
        }

        /// <summary>
        /// Maps the recorded path back to an md5. If the lookup fails, it logs and returns no
        /// entries. filterName comes from the active profile and is null when none is set.
        /// </summary>
        internal VisionFile[] GetFilterList()
        {
            if (string.IsNullOrWhiteSpace(lastFilterFile))
            {
                return new VisionFile[] { };
            }
            else
            {
                if(!PeldaRel.Common.AssetDatabase.CurrentScene.tryGetResource(lastFilterFile, out var md5, out var _))
                {
                    EvravelDebug.LogError("丢失了效果引用文件.");
                    return new VisionFile[] { };
                }
                FilterConfigFile filterInfo = new FilterConfigFile();
                filterInfo.filterName = lastActived?.name;
                filterInfo.md5 = md5;
                filterInfo.Name = "GlobalFilter.filter.json";
                return new VisionFile[] {filterInfo};
            }
        }
    }

    internal class FilterConfigFile : VisionFileJsonSerialized
    {
        public string filterName = "";
        public string md5;

        /// <summary>
        /// An empty md5 is logged, but it is still returned as the only dependency.
        /// </summary>
        public override List<string> ListDependence()
        {
            if (string.IsNullOrEmpty(md5))
            {
                EvravelDebug.LogError("丢失了效果引用文件.");
            }
            return new List<string> { md5 };
        }

        /// <summary>
        /// Reads the same md5 and filterName keys that ProcessFilterFile expects.
        /// </summary>
        protected override void onReadFromJson(string json)
        {
            var obj = VisionHelper.ToObject(json);
            md5 = (string)obj["md5"];
            filterName = (string)obj["filterName"];
        }
    }
}
