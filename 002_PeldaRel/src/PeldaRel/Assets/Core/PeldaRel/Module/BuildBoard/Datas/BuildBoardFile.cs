/*
 * Wraps a BuildBoardData so it can be stored as a vision file. The object starts with an empty
 * data instance, which SetBuildBoardData can replace. CopyThisTo serializes whatever data is
 * current into the stream. ListDependence reports the resource hashes the board needs.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Vision.MovieDirector;
using PeldaRel.Datas;

namespace PeldaRel.Assets.Core.PeldaRel.Module.BuildBoard.Datas
{
    public class BuildBoardFile : VisionFileJsonSerialized
    {
        BuildBoardData buildBoardData;
        public BuildBoardFile()
        {
            buildBoardData = new BuildBoardData();
        }
        public void SetBuildBoardData(BuildBoardData data)
        {
            buildBoardData = data;
        }
        public override void CopyThisTo(Stream s)
        {
            CopyObjectTo(buildBoardData, s);
        }
        public override List<string> ListDependence()
        {
            // The board object's own hash comes first, then one hash per stage in stage order;
            // duplicates are kept, and a board with no stages yields a single-entry list.
            var deps = new List<string>() { buildBoardData.gameobject_md5 };
            deps.AddRange(
                buildBoardData.Board.Stages.SelectMany(s => select_stage_dependence(s))
            );
            return deps;
        }
        private string[] select_stage_dependence(BoardStage s)
        {
            switch (s.Media)
            {
                case BoardImage image: return new string[] { image.md5 };
                case BoardVideo video: return new string[] { video.md5 };
                default: break;
            }
            return new string[] { s.Media.md5 };
        }

        protected override void onReadFromJson(string json)
        {
        }
    }

}
