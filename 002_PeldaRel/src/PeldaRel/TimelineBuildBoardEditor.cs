/*
 * Shows a build board as a timeline with at most one clip. setController links the controller and
 * the timeline both ways, replaces the source list with a single entry holding the controller's
 * TimelineData, and refreshes the virtual view. Each clip wraps that data, so its start time reads
 * and writes the data's start field directly.
 */
using Evravel.AnimizRest;
using UnityGUIFramework.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static PeldaRelEditor;
using PeldaRel.Timelines;
using PeldaRel.Datas;
using PeldaRel.BuildBoard;
using PeldaRel.EditorUI;
using UnityEngine.Rendering;

namespace PeldaRel
{
    public class TimelineBuildBoardUI : TimelineUI
    {
        /// <summary>
        /// Overrides Start with an empty body and no base call, so the base Start logic does not
        /// run for this UI.
        /// </summary>
        protected override void Start()
        {
           
        }
    }

    

    class TimelineBuildBoard:Timeline<BuildBoardData>
    {
        public const string Type = "ZalnefenBuildBoard";

        public override string ContentType => Type;
        public float Time => 0;
        BuildBoardController controller;
        /// <summary>
        /// Stays empty until setController runs, so the timeline has no clips before then.
        /// </summary>
        List<BuildBoardData> list = new List<BuildBoardData>();
        public TimelineBuildBoard()
        {
            Height = 46;
            this.Name = "白板-...";
        }

        public override TimelineClipUI GetPrefab()
        {
            return Editor.BuildBoard.GetPrefab();
        }

        protected override TimelineClip<BuildBoardData> CreateFrom(BuildBoardData item)
        {
            return new _TimelineClip(item) { timeline = this};
        }

        protected override void DeleteSource(BuildBoardData data)
        {
            EvravelDebug.LogError("DELETE NOT WORK");
        }

        protected override List<BuildBoardData> ListSource()
        {
            return list;
        }

        internal void setController(BuildBoardController ctrl)
        {
            this.controller = ctrl;
            ctrl.bindTimeline = this;
            list = new List<BuildBoardData>() { ctrl.TimelineData };
            this.UpdateVirtualView();
        }

        public class _TimelineClip : TimelineClip<BuildBoardData>
        {
            internal TimelineBuildBoard timeline;
            /// <summary>
            /// StartTime keeps no copy: reads and writes go straight to the BuildBoardData start
            /// field.
            /// </summary>
            public override float StartTime { get => value.start; set => this.value.start = value; }

            public _TimelineClip(BuildBoardData data) 
            {
                this.value = data;
            }
            public override void ReloadData()
            {
                // The end time is taken from the data only when ReloadData runs.
                this.EndTime = value.end;
            }

            protected override void onSetNewValue()
            {
                ;
            }
        }
    }
}
