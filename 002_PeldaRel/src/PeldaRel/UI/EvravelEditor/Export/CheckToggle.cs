/*
 * Holds the label, limit type and integer payload of one check toggle. CheckToggleGroupTab reads
 * these to build each ExportCheckToggle and passes data along with it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EvravelEditor.Export
{
    public class CheckToggle : UnityEngine.Object
    {
        public string label;
        /// <summary>
        /// 限制类型
        /// </summary>
        public Limit type;
        public int data;//用于传参

        public CheckToggle(string label, Limit type)
        {
            this.label = label;
            this.type = type;
        }

        /// <summary>
        /// The two-argument constructor leaves data at its default of 0.
        /// </summary>
        public CheckToggle(string label, int data, Limit type)
        {
            this.label = label;
            this.type = type;
            this.data = data;
        }
    }
}
