/*
 * An editor module that calls Editor.Player.Run on every module update and keeps the playback
 * Setting. Within Setting, LoopReverse flips Loop and returns the new value.
 */
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel.Module.Core;
using PeldaRel.UI;
using static PeldaRelEditor;
using static PeldaRel.UI.GlobalCanvas;

namespace PeldaRel
{
    public class PlayableModule : EditorModule
    {
        public Setting Setting { get; }

        public float ElapseSpeed { get; set; }

        public PlayableModule()
        {
            ModuleName = "播放器模块";
            Setting = new Setting();
        }

        public override void UpdateModule()
        {
            Editor.Player.Run();
        }


    }

    public class Setting
    {
        public bool RealTime { get; set; }
        public bool Loop { get; internal set; }

        internal bool LoopReverse()
        {
            return Loop = !Loop;
        }
    }
}
