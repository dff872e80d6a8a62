/*
 * Tracks background music clips on each module update: it reads the current project's bgmAudios
 * list, tolerating a missing save-and-load system or project, and adds every clip not already in
 * its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel.Audio;
using PeldaRel.Module.Core;
using PeldaRel.SaveAndLoad;

namespace PeldaRel
{
    public class BackgroundMusicManager : EditorModulePlugin
    {

        List<BackgroundMusicClip> backgroundMusics = new List<BackgroundMusicClip>();

        public override void UpdateModule()
        {
            var bgm = Editor.SaveAndLoad?.Project?.bgmAudios;
            if (bgm != null && bgm.Count > 0)
                checkBgmIsLoaded(bgm);
        }

        private void checkBgmIsLoaded(List<BackgroundMusicClip> bgms)
        {
            foreach (var item in bgms)
            {
                // Membership uses List.Contains, so a clip already recorded is not added twice.
                if (!backgroundMusics.Contains(item))
                {
                    Join(item);
                }
            }
        }

        private void Join(BackgroundMusicClip bgm)
        {
            backgroundMusics.Add(bgm);
        }
    }
}
