/*
 * Holds a board's ordered stages, start time and transform, and derives times by summing stage
 * durations in list order. Each stage's Index is expected to match its list position: onEditStages
 * renumbers the stages, and GetTimeByStage relies on the numbers. LoadFrom rebuilds everything
 * from a JSON table, and BeginTimeOf gives the start of a stage by position.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel.BuildBoard;
using PeldaRel.Timelines;

namespace PeldaRel.Datas
{
    public class BuildBoard
    {
        public float StartTime;
        /// <summary>
        /// Zero for a null or empty list; otherwise the plain sum of stage durations.
        /// </summary>
        public float Duration => Stages == null || Stages.Count == 0 ? 0 : Stages.Select(s => s.Duration).Sum();
        public List<BoardStage> Stages;

        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;

        public BuildBoard()
        {
            Stages = new System.Collections.Generic.List<BoardStage>();
            StartTime = 0f;
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            Scale = Vector3.one;
        }
        /// <summary>
        /// Example: with StartTime 1 and durations 2 and 3, the second stage's UID gives (3, 6). An
        /// unknown UID gives (0, 0).
        /// </summary>
        public Vector2 GetStageStartEnds(string stageid)
        {
            float startTime = StartTime;
            float endTime = 0;
            for (int i = 0, len = Stages.Count; i < len; i++)
            {
                BoardStage stage = Stages[i];
                endTime = startTime + stage.Duration;
                if (stage.StageUID == stageid)
                {
                    return new Vector2(startTime, endTime);
                }
                else
                {
                    startTime += stage.Duration;
                }
            }

            return Vector2.zero;
        }
        /// <summary>
        /// Call this after reordering, inserting or removing stages, so that each Index again
        /// equals its list position.
        /// </summary>
        public void onEditStages()
        {
            for (int i = 0; i < Stages.Count; i++)
            {
                Stages[i].Index = i;
            }
        }
        internal void LoadFrom(JsonData boardTable)
        {
            StartTime = CharacterDataTypeHandlerHelper.ConvertToNumer(boardTable[nameof(StartTime)], 0);
            Position = CharacterDataTypeHandlerHelper.ConvertVector3(boardTable[nameof(Position)]);
            Rotation = CharacterDataTypeHandlerHelper.ConvertQuaternion(boardTable[nameof(Rotation)]);
            Scale = CharacterDataTypeHandlerHelper.ConvertVector3(boardTable[nameof(Scale)]);

            // A fresh list replaces the old one even when the JSON has no valid array, which
            // leaves the board empty.
            Stages = new System.Collections.Generic.List<BoardStage>();
            var stages = boardTable[nameof(Stages)];
            if (stages.IsArray)
            {
                foreach (JsonData stage in stages)
                {
                    // Media may end up null when its type tag is unknown.
                    BoardStage s = new BoardStage()
                    {
                        Index = (int)stage[nameof(BoardStage.Index)],
                        StageUID = stage[nameof(BoardStage.StageUID)].ToString(),
                        Duration = CharacterDataTypeHandlerHelper.ConvertToNumer(stage[nameof(BoardStage.Duration)],0),
                        Description = stage[nameof(BoardStage.Description)].ToString(),
                        Media = BoardStage.CreateMediaFrom(stage[nameof(BoardStage.Media)])
                    };
                    Stages.Add(s);
                }
            }
            else
            {
                EvravelDebug.LogError("Stages不是一个合理的数组, 无法实例化");
            }
        }

        /// <summary>
        /// Returns the stage's midpoint, using its Index to sum the durations before it; Index must
        /// be inside the list. Example: StartTime 1, durations 2 and 3, Index 1 gives 1 + 2 + 1.5 =
        /// 4.5.
        /// </summary>
        internal float GetTimeByStage(BoardStage stage)
        {
            float ret = StartTime;
            for (int i = 0; i < stage.Index; i++)
            {
                var st = Stages[i];
                ret += st.Duration;
            }
            return ret + stage.Duration * 0.5f;
        }
    }

    static class BuildBoardExtension
    {
        /// <summary>
        /// An index past the list stops at its end, so index 5 on two stages returns StartTime plus
        /// both durations. An index of 0 or less returns StartTime.
        /// </summary>
        public static float BeginTimeOf(this BuildBoard board, int index)
        {
            float ret = board.StartTime;
            for (int i = 0; i < index && i < board.Stages.Count; i++)
            {
                var stage = board.Stages[i];
                ret += stage.Duration;
            }
            return ret;
        }
    }
}
