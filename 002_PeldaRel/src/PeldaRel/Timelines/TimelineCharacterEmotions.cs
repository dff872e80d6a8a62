/*
 * Shows facial emotion records as clips and builds the menus that add emotions and blinks at a
 * marked time. Opening the context menu stores the pointer time in marktime, and the blink entries
 * are routed to the character's blink timeline. The emotion entry opens a second menu after 0.15 s
 * that lists the emotions the emotion behaviour provides. Choosing one adds an emotion order at
 * marktime and refreshes this row.
 */
using System;
using System.Collections.Generic;
using PeldaRel.EditorUI;
using PeldaRel.ExAssets;
using PeldaRel.UI; 
using static PeldaRelEditor;

namespace PeldaRel.Timelines
{
    public class TimelineCharacterEmotions : TimelineCharacterSubmodule<CharacterEmotion>
    {
        CharacterEmotionBehaviour m_Behaviour;

        public CharacterEmotionBehaviour Behaviour
        {
            get
            {
                // The behaviour is resolved lazily and cached. Unity's bool check also treats a
                // destroyed component as missing, so it is fetched again.
                if (!m_Behaviour)
                {
                    m_Behaviour = Role?.GetModule<CharacterBlink>() as CharacterEmotionBehaviour;
                }
                return m_Behaviour;
            }
        }

        public TimelineCharacterEmotions(CharacterBehaviour role) : base(role)
        {

        }
        public override IEnumerable<popupmenudata> GetMenu()
        {
            // Every entry in this menu acts at this time, so it is captured when the menu opens.
            marktime = Player.PointerRepresentTime;
            return (new[]{
                            new popupmenudata { txt=$"开始:"+ marktime.ToString("F") +"S", disabled=true},
                            new popupmenudata { txt="眨眼", action=createBlinkOrder},
                            new popupmenudata { txt="眨眼-自动补全", action=autoFillBlickOrder},
                            new popupmenudata { txt="眨眼-清理全部", action=clearAllBlinkOrder},
                            new popupmenudata { txt="指定情绪",  action=showEmotionMenu},
            });
        }

        public override TimelineClipUI GetPrefab()
        {
            return GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI_Emotion>();
        }

        protected override TimelineClip<CharacterEmotion> CreateFrom(CharacterEmotion item)
        {
            return new SubmoduleEmotionClip(item) { StartTime = item.start, EndTime = item.end, Parent = this, ClipName = item.emotion };
        }

        public override void AddButtonClick()
        {
            // The add button marks 0.02 s after the preferred add time, so 1.50 becomes 1.52.
            marktime = preferAddItemTime + 0.02f;
            showEmotionMenu();
        }

        private void showEmotionMenu()
        {
            CoroutineProcessor.Begin(ShowEmotionMenuLater, 0.15f);
        }

        private void ShowEmotionMenuLater()
        {
            // Without an emotion behaviour, an error is logged, a message box is shown and no menu
            // opens.
            if (!Behaviour)
            {
                EvravelDebug.LogError("无法正常获取到角色的控制器,这是不正确的. ");
                GlobalCanvas.MessageBox("角色交互设置失败,无法创建'面部表情'");
                return;
            }

            ExAssets.ContentData.EmotionDetail[] myemotions = Behaviour.FaceEmotions;
            List<popupmenudata> menus;
            #region 创建菜单 

            menus = new List<popupmenudata>();
            menus.Add(new popupmenudata { txt = $"开始:" + marktime.ToString("F") + "S", disabled = true });


            // A null or empty emotion list yields the header, a separator and an explanatory line
            // instead of emotion entries.
            if (myemotions == null || myemotions.Length == 0)
            {
                menus.Add(new popupmenudata { txt = "---------------" });
                menus.Add(new popupmenudata { txt = "无法加载情绪说明" });
            }
            else
            {
                foreach (var em in myemotions)
                {
                    // Each entry shows the emotion's display name, but the order it creates uses
                    // the emotion's name.
                    menus.Add(new popupmenudata { txt = em.displayName, action = createEmotionOrder(em.name) });
                }
            }
            #endregion
            GlobalCanvas.Singleton.PopupMenu.DrawMenu(menus);
        }

        private Action createEmotionOrder(string emo)
        {
            return delegate
            {
                // marktime is read when the entry is chosen, not when the menu is built, so any
                // change to the mark in between applies.
                var T0 = marktime;
                Behaviour.AddEmotionOrder(emo, T0);
                base.TryUpdateViewVirtual();
            };
        }

        private void autoFillBlickOrder()
        {
            // Both blink actions only forward to the character's blink timeline and log a tip.
            Role.ReferenceTimeline.blinkTimeline.FillAll();
            EvravelDebug.Tips("自动补全眨眼动画");
        }

        private void clearAllBlinkOrder()
        {
            Role.ReferenceTimeline.blinkTimeline.ClearAll();
            EvravelDebug.Tips("清理眨眼动画");
        }

        /// <summary>
        ///  先暂开,这里创建的是眨眼而不是情绪 
        /// </summary>
        private void createBlinkOrder()
        {
            // Forwards the marked time to the blink timeline.
            Role.ReferenceTimeline.blinkTimeline.CreateBlinkOptions(marktime);
        }

        internal void ChangeEmotionFor(TimelineCharacterSubmoduleClipUI_Emotion emotionClip)
        {

            EvravelDebug.LogError("更改情绪,(双击)");
             
        }
    }


    /// <summary>
    /// Clip for one emotion record. Edits to it write the new start and end back to the record.
    /// </summary>
    public class SubmoduleEmotionClip : TimelineClip<CharacterEmotion>
    {
        public CharacterEmotion Target => value;

        public PeldaRel.Properties.Core.IProperty[] Properties { get; }

        public object TargetObject => value;

        public SubmoduleEmotionClip(CharacterEmotion mm)
        {
            this.value = mm;
        }

        protected override void onSetNewValue()
        {
        }
        public override void OnAfterEdit()
        {
            CharacterMotivateHelper.UpdateNewTime(value, StartTime, EndTime);
        }

        public override void ReloadData()
        {

        }


    }
}
