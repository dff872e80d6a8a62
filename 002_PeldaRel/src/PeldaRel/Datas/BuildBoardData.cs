/*
 * Timeline clip wrapper around a BuildBoard whose start and end are derived from the board instead
 * of stored. start reads and writes Board.StartTime, end is start plus the sum of stage durations,
 * and setting end only shows a tip. CreateFrom rebuilds the clip and its board from JSON, and
 * GetStateCode condenses the fields that shape the clip into one hash.
 */
using LitJson;
using System;
using PeldaRel.Timelines;
using System.Linq;
namespace PeldaRel.Datas
{
    [Serializable]
    public class BuildBoardData : ClipRange, Timelines.StateCodeObject
    {
        public string gameobject_md5;

        public BuildBoard Board;

        public TransformData transform;
        /// <summary>
        /// Both properties need a Board. Without one, start logs an error and reads 0.
        /// </summary>
        public override float start { get => tryGetStart(); set => trySetStart(value); }
        public override float end { get => tryGetEnd(); set => trySetEnd(value); }
        public int Width;
        public int Height;
        public UnityEngine.Vector2 AcceptRatio;
        public string name;

        private void trySetEnd(float end)
        {
            EvravelDebug.Tips("This value base on stages ,could not be set.");
        }

        /// <summary>
        /// Example: start 2 with stages of 3 and 4.5 gives 9.5. With no stage list, end is start
        /// plus 0.1.
        /// </summary>
        private float tryGetEnd()
        {
            float e = start;
            if (Board?.Stages == null) return e + 0.1f;
            float sum = Board.Stages.Select(s => s.Duration).Sum();
            return e + sum;
        }

        private void trySetStart(float time)
        {
            if (Board != null)
            {
                Board.StartTime = time;
                return;
            }
            EvravelDebug.LogError("Board is null , could not set start time.");
        }

        private float tryGetStart()
        {
            if (Board != null) return Board.StartTime;
            EvravelDebug.LogError("Board is null , could not set start time.");
            return 0;
        }

        public BuildBoardData(BuildBoard board)
        {
            Board = board;
        }

        public BuildBoardData()
        {
        }

        /// <summary>
        /// Mixes size, transform, start, stage count and board duration, so a change in any of them
        /// normally changes the code. A non-null Board is required.
        /// </summary>
        public int GetStateCode()
        {
            int code = Width.MixHash(Height)
                .MixHash(transform).MixHash(start)
                .MixHash(Board.Stages.Count).MixHash(Board.Duration).GetHashCode();

            return code;
        }

        public void Refresh()
        {
            float duration = Board.Stages.Select(s => s.Duration).Sum();
            end = start + duration;
        }

        /// <summary>
        /// After loading, start and end report values from the board's StartTime and stages, which
        /// the board table supplies below.
        /// </summary>
        internal static BuildBoardData CreateFrom(JsonData table)
        {
            var data = new BuildBoardData
            {
                ObjectID = (int)table[nameof(ClipRange.ObjectID)],
                name = table[nameof(name)].ToString(),
                gameobject_md5 = CharacterDataTypeHandlerHelper.ConvertToString(table[nameof(gameobject_md5)]),
                TimelineID = (int)table[nameof(ClipRange.TimelineID)],
                AcceptRatio = CharacterDataTypeHandlerHelper.ConvertVector2(table[nameof(AcceptRatio)]),
                Width = (int)table[nameof(Width)],
                Height = (int)table[nameof(Height)],
                transform = CharacterDataTypeHandlerHelper.ConvertTo<TransformData>(table[nameof(transform)]),
                start = CharacterDataTypeHandlerHelper.ConvertToNumer(table[nameof(start)], 0),
                end = CharacterDataTypeHandlerHelper.ConvertToNumer(table[nameof(end)], 0),
                editorAuth = (int)table[nameof(editorAuth)],
                version = (int)table[nameof(version)],
                Board = new BuildBoard()
            };

            // The board table supplies the start time and the stages that start and end report.
            JsonData board = table[nameof(Board)];
            data.Board.LoadFrom(board);

            return data;
        }
    }
}
