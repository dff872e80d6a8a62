/*
 * Builds the character's summary row. On each redraw it clears its own clip list, walks every
 * content list in the character's reference file and passes each item with that list to JoinList,
 * then refreshes and draws from the result. Its clip prefab has raycasting turned off on all
 * images and texts, so these clips do not receive pointer hits. The row has no add button, and its
 * clip and data types add no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel.Timelines
{
    internal partial class TimelineCharacterMain : TimelineCharacterSubmodule<_CharacterMainDescClip>
    {
        /// <summary>
        /// This is the list ListSource returns, and it is rebuilt from scratch on each
        /// ComputeNeedToDrawItem call.
        /// </summary>
        List<_CharacterMainDescClip> clips = new List<_CharacterMainDescClip>();
        List<_CharacterMainDescClip> combinedClips = new List<_CharacterMainDescClip>();

        public TimelineCharacterMain(CharacterBehaviour role) : base(role)
        {
        }

        protected override bool ShouldCreateAddButton => false;

        protected override List<_CharacterMainDescClip> ListSource()
        {
            return clips;
        }
        protected override TClipUI GetRoleSubmodulePrefab<TClipUI>()
        {
            // Always loads the Main clip prefab, whatever TClipUI is requested. The cast at the
            // end gives null for an unrelated type.
            TimelineCharacterSubmoduleClipUI_Main prefab = base.GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI_Main>() ;
            // GetComponentsInChildren includes the root object and, by default, only active
            // objects.
            Image[] imgs = prefab.GetComponentsInChildren<Image>();
            Text[] txts = prefab.GetComponentsInChildren<Text>();

            int count = imgs.Length;
            for(int i =0; i<count; i++)
            {
                imgs[i].raycastTarget = false;
            }
            count = txts.Length;
            for (int i = 0; i < count; i++)
            {
                txts[i].raycastTarget = false;
            }

            return prefab as TClipUI;
        }


        protected override TimelineClip<_CharacterMainDescClip> CreateFrom(_CharacterMainDescClip item)
        {
            return CreateFrom<_CharacterMainDescTimelineClip>(item);
        }

        public override List<TimelineClip> ComputeNeedToDrawItem()
        {
            EvravelDebug.TODO("此处内容需要优化, 目前是遍历所有角色的时间片段, 效率较低");
            var datas = Role?.ReferenceFile?.Datas;

            // The list is cleared first so that items are not collected twice across redraws.
            clips.Clear();
            foreach (var key in datas.Keys)
            {
                for (int i = 0; i < datas[key].Count; i++)
                {
                    JoinList(datas[key][i], clips);
                }
            }

            TryUpdateViewVirtual();

            return base.ComputeNeedToDrawItem();
        }
        /// <summary>
        /// Merges by widening clip1 to cover both ranges and returning it, so 1 to 3 and 2 to 5
        /// give 1 to 5. clip2 is left unchanged.
        /// </summary>
        _CharacterMainDescClip CombineClip(_CharacterMainDescClip clip1, _CharacterMainDescClip clip2)
        {
            float nstart = Mathf.Min(clip1.start, clip2.start);
            float nend = Mathf.Max(clip1.end, clip2.end);
            clip1.start = nstart; clip1.end = nend;
            return clip1;
        }



    }

    internal class _CharacterMainDescTimelineClip : TimelineClip<_CharacterMainDescClip>
    {
        public override void ReloadData()
        {
        }

        protected override void onSetNewValue()
        {
        }
    }
    internal class _CharacterMainDescClip: CharacterClipRange
    { 
    }
}
