/*
 * Describes character emotions as a named entry plus a list of named float values. The
 * ScriptableObject keeps the entries as a Unity asset, and EmotionConf is a plain holder of the
 * same array. EmotionDetail.CreateFrom builds one entry from a JSON table of the system
 * configuration.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PeldaRel.ExAssets.ContentData
{
    /// <summary>
    /// 定义Stage形象要绑定的动作
    /// </summary>
    [CreateAssetMenu]
    public class CharacterEmotionConfig : ScriptableObject
    {
        [SerializeField]
        public EmotionDetail[] Emotions;
    }
    /// <summary>
    /// 表情详情
    /// </summary>
    public class EmotionConf
    {
        public EmotionDetail[] Emotions;
    }
    [Serializable]
    public class EmotionDetail
    {
        /// <summary>
        /// A new entry starts with two values, _hide_angry and _hide_happiness, both 0, and
        /// CreateFrom keeps them when its JSON has no values key.
        /// </summary>
        public EmotionDetail()
        {
            values = new ConfigValue[]
            {
                new ConfigValue(){Name="_hide_angry",value= 0 },
                new ConfigValue(){Name="_hide_happiness",value=0 }
            };
        }
        public string name;
        public string displayName;
        public ConfigValue[] values;
        /// <summary>
        /// From Json Sys Config Emotions
        /// </summary>
        /// <param name="emo_table"></param>
        /// <returns></returns>
        internal static EmotionDetail CreateFrom(JsonData emo_table)
        {
            var detail = new EmotionDetail()
            {
                name = (string)emo_table["name"],
                displayName = (string)emo_table["displayName"]
            };
            // Only an explicit values array replaces the defaults, and it replaces them all: a
            // table listing just one value gives an entry holding only that value.
            if (emo_table.Keys.Contains("values"))
            {
                var values = emo_table["values"];
                var cnt = values.Count;
                List<ConfigValue> configs = new List<ConfigValue>();
                for (int i = 0; i < cnt; i++)
                {
                    // Each element is read through its Name and value keys, in array order.
                    var val_ele = values[i];
                    const string KEY_NAME = "Name";
                    const string KEY_VALUE = "value";
                    string vname = (string)val_ele[KEY_NAME];
                    float value = val_ele[KEY_VALUE].GetNumber();

                    configs.Add(new ConfigValue() { Name = vname, value = value });//要确保
                }
                detail.values = configs.ToArray();
            }

            return detail;
        }
    }
    [Serializable]
    public class ConfigValue
    {
        public string Name;
        public float value;
    }


}
