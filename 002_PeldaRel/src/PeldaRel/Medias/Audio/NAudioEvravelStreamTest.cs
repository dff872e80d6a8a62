/*
 * Two DebugMenu-tagged static methods: one forces a garbage collection and then unloads unused
 * Unity assets, the other has an empty body.
 */
using System;
using UnityEngine;
using Evravel;
using PeldaRel;
using PeldaRel.Common;

namespace PeldaRel.Medias.Audio
{
    static class NAudioEvravelStreamTest
    {
        [DebugMenu("GC")]
        static void custom_GC()
        {
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        [DebugMenu("测试NAudio音频合成")]
        static void TryOutputAudioAsAudioFile()
        {
        }
    }
}
