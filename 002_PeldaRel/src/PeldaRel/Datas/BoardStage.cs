/*
 * Describes one timed segment of a board together with its media. It clamps the segment's duration
 * after editing, and rebuilds the media object from JSON according to its type tag.
 */
using LitJson;
using System;
using PeldaRel.BuildBoard;
namespace PeldaRel.Datas
{
    [Serializable]
    public class BoardStage : IBoardAfterEdit
    {
        public int Index;
        /// <summary>
        /// 板场景UID
        /// </summary>
        public string StageUID;
        /// <summary>
        /// 时长
        /// </summary>
        public float Duration;
        public string Description;
        public BoardGraphic Media;

        public BoardStage() { }

        /// <summary>
        /// Only stages with media are clamped. Duration is raised to at least 0.1 s; for video it
        /// is also capped at the length from the video's metadata, or at 30 s when that length is
        /// unavailable, so 45 s becomes 30.
        /// </summary>
        public void AfterEdit()
        {
            if (Media != null)
            {
                if (Duration < 0.1f) Duration = 0.1f;
                switch (Media.Type)
                {
                    case BoardGraphicType.Unknown:
                    case BoardGraphicType.Image:
                        break;
                    case BoardGraphicType.Video:
                        if (!(Media as BoardVideo).TryGetVideoDurationFromMeta(out float videoDuration))
                        {
                            videoDuration = 30;
                        }
                        if (Duration > videoDuration) Duration = videoDuration;
                        break;
                    default:
                        break;
                }
            }
        }
        internal static BoardGraphic CreateMediaFrom(JsonData jsonData)
        {
            BoardGraphic ret;
            // The Type field is read as an int and cast to the enum, so it must be present and
            // numeric.
            switch ((BoardGraphicType)(int)jsonData[nameof(BoardGraphic.Type)])
            {
                case BoardGraphicType.Image:
                    ret = CharacterDataTypeHandlerHelper.ConvertTo<BoardImage>(jsonData);
                    break;
                case BoardGraphicType.Video:
                    ret = CharacterDataTypeHandlerHelper.ConvertTo<BoardVideo>(jsonData);
                    break;
                // Unknown and unrecognised tags log the JSON and give null media.
                case BoardGraphicType.Unknown:
                default:
                    EvravelDebug.LogError("无法实例化:" + jsonData.ToJson());
                    return null;
            }
            return ret;
        }
    }
}
