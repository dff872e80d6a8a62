/*
 * Keeps the editor's subtitle list, which lives inside a `VisionFileSrt`, and the global subtitle
 * look. Three observers watch it: a timeline view, a properties panel and the global subtitles
 * panel. Editing calls (insert, divide, add, remove, font and style setters) change the list or
 * the shared TextMeshPro text. They then tell every other registered panel to refresh. The
 * constructor registers the timeline and observers, but `Start` must run before any style setter,
 * because it fetches the subtitle player and its text component. A cached list of subtitles bound
 * to voices is built lazily and discarded on load. The second part loads the global state from the
 * file and writes it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QualaDex;
using TMPro;
using UnityEngine;

using UnityGUIFramework.Core;
using Vision.MovieDirector;

using PeldaRel.UI;
using PeldaRel.UI.Setting;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using static PeldaRelEditor;

namespace PeldaRel.Module
{
    public partial class SubtitlesModule : Core.EditorModule
    {
        /// <summary>
        /// Set in `Start`; positioning and the style setters read it.
        /// </summary>
        private SubtitlePlayer m_Player;
        /// <summary>
        /// The single text component that every global font and style setter writes to; null until
        /// `Start`.
        /// </summary>
        private TextMeshProUGUI globalSubtitleTMP;

        /// <summary>
        /// Keyed by panel id; `RegisterPanelObserver` keeps the first observer for an id and
        /// ignores later ones.
        /// </summary>
        private Dictionary<string, IPanelObserver> panelObservers;
        private TimelineSubtitle timeline;
        private SubtitlesProperties properties;

        /// <summary>
        /// Null means not built yet: `AddBindVoice` and `IsVoiceBound` build it on demand,
        /// `LoadFromFile` resets it, and `Add` and `Remove` skip it while null.
        /// </summary>
        List<Subtitle> boundSubtitles; // 绑定了语音的字幕
        public SubtitlesModule()
        {
            ModuleName = "字幕模块";

            // Starts empty; `LoadFromFile` replaces it with the loaded file.
            m_File = new VisionFileSrt();

            timeline = new TimelineSubtitle();
            timeline.module = this;
            // The subtitle track goes in at index 1 of the timeline system's list.
            Editor.TimelineSystem.Timelines.Insert(1, timeline);

            properties = new SubtitlesProperties();


            GlobalSubtitleFontData = new FontStats();
            GlobalSubtitleStyleData = FontStyleData.Template_TMPro_SDF_Mobile();

            SubtitlePositionType = Position2DType.down;
            GlobalSubtitlePositionX = 0.5f;
            GlobalSubtitlePositionY = 0.1f;

            panelObservers = new Dictionary<string, IPanelObserver>();
            RegisterPanelObserver(timeline.Name, timeline);
            RegisterPanelObserver(properties.PropertyPanelName, properties);

            var panel = GlobalCanvas.Singleton.SubtitlesPanel;
            RegisterPanelObserver(panel.name, panel);
            // Makes the subtitles window openable through the app's event name.
            AM3D.program.App.ExposeEvent(openSubtitlesWindow, "OpenSubtitlesPanel");
            //实际上在Start中初始话 防止一定会初始化
        }
        /// <summary>
        /// Must run before any font or style setter, since they dereference `globalSubtitleTMP`.
        /// </summary>
        public override void Start()
        {
            m_Player = SubtitlePlayer.GetInstance();
            globalSubtitleTMP = m_Player.TMPRo.GetTxtComponent() as TextMeshProUGUI;

            properties.renew(globalSubtitleTMP);
        }

        public SubtitlePlayer SRTPlayer => m_Player;

        public VisionFileSrt MainFile => m_File;
        public List<Subtitle> Subtitles
        {
            get { return m_File.list; }
        }


        public int subtitleCount => Subtitles.Count;

        internal SubtitlesProperties SubtitlePropertyProvider => properties;

        /// <summary>
        /// 全局统一的样式 应用给所有的字幕
        /// </summary>
        public FontStats GlobalSubtitleFontData { get; set; }

        /// <summary>
        /// 全局统一的样式 应用给所有的字幕
        /// </summary>
        public FontStyleData GlobalSubtitleStyleData { get; set; }

        public Position2DType SubtitlePositionType { get; set; }

        public float GlobalSubtitlePositionX { get; set; }

        public float GlobalSubtitlePositionY { get; set; }

        internal void RegisterPanelObserver(string panelId, IPanelObserver observer)
        {
            if (!panelObservers.ContainsKey(panelId))
            {
                panelObservers.Add(panelId, observer);
            }
        }
        internal void UnRegisterPanelObserver(string panelId)
        {
            panelObservers.Remove(panelId);
        }
        /// <summary>
        /// An empty or whitespace id refreshes every panel; otherwise every panel except the sender
        /// refreshes. An edit made in the properties panel thus redraws the timeline and the
        /// subtitles panel only.
        /// </summary>
        internal void NotifyPanelObservers(string panelId)
        {
            foreach (var item in panelObservers.Keys)
            {
                if (string.IsNullOrWhiteSpace(panelId) || panelId != item)
                {
                    panelObservers[item].RefreshPanel();
                }
            }
        }

        /// <summary>
        /// A nonzero `TTSObjectID` is what counts as bound to a voice.
        /// </summary>
        private void InitBoundSubtitles()
        {
            boundSubtitles = new List<Subtitle>();
            for (int i = 0, len = m_File.list.Count; i < len; i++)
            {
                if (m_File.list[i].TTSObjectID != 0)
                {
                    boundSubtitles.Add(m_File.list[i]);
                }
            }
        }

        /// <summary>
        /// 依据时间重新排序
        /// 注意这个过程中会重新测量字幕的Index
        /// </summary>
        private void ResortSubtitles()
        {
            // Sorts by start time and renumbers `index` to match: starts 5, 1, 3 become the order
            // 1, 3, 5 with index 0, 1, 2. List.Sort is unstable, so equal starts keep no fixed
            // order.
            if (Subtitles == null || Subtitles.Count == 0) return;
            Subtitles.Sort(sortSubtitleAsStartTime);
            for (int i = 0; i < subtitleCount; i++)
            {
                Subtitles[i].index = i;
            }
            timeline.UpdateVirtualView();
        }

        /// <summary>
        /// A negative time means the current playhead position.
        /// </summary>
        public void CreateSubtitleAtTime(float time = -1)
        {
            if (time < 0)
            {
                time = Player.Time.time;
            }

            InsertClipAt(time);
        }
        /// <summary>
        /// Asks for a start 1.6 s before the reference; with the default 1.5 s length, a reference
        /// at 10 gives 8.4 to 9.9, which `InsertClipAt` then fits into the free gap.
        /// </summary>
        internal void insertBefore(Subtitle reference)
        {
            InsertClipAt(reference.start - 1.6f);
        }
        internal void insertAfter(Subtitle reference)
        {
            // The 0.01 s step matters because `test` counts a point equal to a subtitle's end as
            // inside it, which would refuse the insert.
            InsertClipAt(reference.end + 0.01f);
        }

        public IPropertiesProvider GetProperty(Subtitle srt)
        {
            // The chosen subtitle becomes `properties.Current`, which `AddBindVoice` and
            // `RemoveBoundVoice` act on later.
            properties.Current = srt;
            return properties;
        }
        internal IProperty[] ListPropertiesFor(TimelineSubtitleClip clip)
        {
            return GetProperty(clip.value).Properties;
        }

        /// <summary>
        /// 当编辑字幕文本的时候
        /// 需要通知时间轴等页面刷新
        /// </summary>
        internal void SetSubtitleContent(string panelId, string content)
        {
            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// Copies each field into the existing `GlobalSubtitleFontData` rather than keeping
        /// `stats`, then applies font, size, colour and style to the text component.
        /// </summary>
        public void SetFontStats(string panelId, FontStats stats)
        {
            GlobalSubtitleFontData.font.DisplayName = stats.font.DisplayName;
            GlobalSubtitleFontData.font.FontName = stats.font.FontName;
            GlobalSubtitleFontData.font.FontFile = stats.font.FontFile;

            GlobalSubtitleFontData.font.thumbnail = stats.font.thumbnail;
            GlobalSubtitleFontData.font.uid = stats.font.uid;

            GlobalSubtitleFontData.size = stats.size;
            GlobalSubtitleFontData.color = stats.color;
            GlobalSubtitleFontData.fontStyle = stats.fontStyle;


            this.globalSubtitleTMP.font = VisionFontCenter.CreateFontByFontRefer(stats.font.FontFile);
            this.globalSubtitleTMP.fontSize = stats.size;
            this.globalSubtitleTMP.color = stats.color;
            this.globalSubtitleTMP.fontStyle = (FontStyles)stats.fontStyle;

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// The display name is also used as the font name and the thumbnail is cleared. The style
        /// data is reapplied to the new font's material so effects carry over to the new font.
        /// </summary>
        public void SetFontType(string panelId, UnityFontInfo info)
        {
            GlobalSubtitleFontData.font.DisplayName = info.DisplayName;
            GlobalSubtitleFontData.font.FontName = info.DisplayName;
            GlobalSubtitleFontData.font.FontFile = info.SourceFile;
            GlobalSubtitleFontData.font.thumbnail = "";
            GlobalSubtitleFontData.font.uid = Editor.FontCenter.CreateUID(info.SourceFile, info.DisplayName);

            this.globalSubtitleTMP.font = VisionFontCenter.CreateFontByFontRefer(info.SourceFile);
            GlobalSubtitleStyleData.ApplyTo(this.globalSubtitleTMP.fontMaterial);

            NotifyPanelObservers(panelId);
        }

        public void SetFontSize(string panelId, float size)
        {
            GlobalSubtitleFontData.size = size;
            this.globalSubtitleTMP.fontSize = size;

            NotifyPanelObservers(panelId);
        }

        public void SetFontColor(string panelId, Color color)
        {
            GlobalSubtitleFontData.color = color;
            this.globalSubtitleTMP.color = color;

            NotifyPanelObservers(panelId);
        }

        public void SetFontStyle(string panelId, PeldaRel.Datas.FontStyle style)
        {
            GlobalSubtitleFontData.fontStyle = style;
            this.globalSubtitleTMP.fontStyle = (FontStyles)style;

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// The JSON round trip gives the module its own copy, so later changes to the caller's
        /// object do not reach the global style.
        /// </summary>
        public void SetSubtitleStyle(string panelId, FontStyleData fontStyleData)
        {
            string json = VisionHelper.ToJson(fontStyleData);
            GlobalSubtitleStyleData = VisionHelper.ToObject<FontStyleData>(json);
            GlobalSubtitleStyleData.ApplyTo(this.globalSubtitleTMP.fontMaterial);

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// Writes face colour, dilate and softness into the first "FACE" block and applies the
        /// material once. If no such block exists, nothing is applied, but the panels are still
        /// notified.
        /// </summary>
        public void SetSurfaceSetting(string panelId, Surface surfaceStyleData)
        {
            for (int i = 0, length = GlobalSubtitleStyleData.Properties.Length; i < length; i++)
            {
                if (GlobalSubtitleStyleData.Properties[i].BlockName == "FACE")
                {
                    var fieldArray = GlobalSubtitleStyleData.Properties[i].Fields;
                    for (int j = 0, count = fieldArray.Length; j < count; j++)
                    {
                        switch (fieldArray[j].FieldName)
                        {
                            case "_FaceColor":
                                {
                                    fieldArray[j].Value = surfaceStyleData.color;
                                }
                                break;
                            case "_FaceDilate":
                                {
                                    fieldArray[j].Value = surfaceStyleData.distance;
                                }
                                break;
                            case "_OutlineSoftness":
                                {
                                    fieldArray[j].Value = surfaceStyleData.blur;
                                }
                                break;
                        }
                    }
                    GlobalSubtitleStyleData.ApplyTo(this.globalSubtitleTMP.fontMaterial);
                    break;
                }
            }

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// Same pattern as the surface setter, for the "OUTLINE" block's colour and width.
        /// </summary>
        public void SetOutlineSetting(string panelId, Outline outlineStyleData)
        {
            for (int i = 0, length = GlobalSubtitleStyleData.Properties.Length; i < length; i++)
            {
                if (GlobalSubtitleStyleData.Properties[i].BlockName == "OUTLINE")
                {
                    var fieldArray = GlobalSubtitleStyleData.Properties[i].Fields;
                    for (int j = 0, count = fieldArray.Length; j < count; j++)
                    {
                        switch (fieldArray[j].FieldName)
                        {
                            case "_OutlineColor":
                                {
                                    fieldArray[j].Value = outlineStyleData.color;
                                }
                                break;
                            case "_OutlineWidth":
                                {
                                    fieldArray[j].Value = outlineStyleData.thickness;
                                }
                                break;
                        }
                    }
                    GlobalSubtitleStyleData.ApplyTo(this.globalSubtitleTMP.fontMaterial);
                    break;
                }
            }

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// Same pattern for the "UNDERLAY_ON" block: `angle` feeds the X offset and `distance` the
        /// Y offset.
        /// </summary>
        public void SetShadowSetting(string panelId, Shadow shadowStyleData)
        {
            for (int i = 0, length = GlobalSubtitleStyleData.Properties.Length; i < length; i++)
            {
                if (GlobalSubtitleStyleData.Properties[i].BlockName == "UNDERLAY_ON")
                {
                    var fieldArray = GlobalSubtitleStyleData.Properties[i].Fields;
                    for (int j = 0, count = fieldArray.Length; j < count; j++)
                    {
                        switch (fieldArray[j].FieldName)
                        {
                            case "_UnderlayColor":
                                {
                                    fieldArray[j].Value = shadowStyleData.color;
                                }
                                break;
                            case "_UnderlayOffsetX":
                                {
                                    fieldArray[j].Value = shadowStyleData.angle;
                                }
                                break;
                            case "_UnderlayOffsetY":
                                {
                                    fieldArray[j].Value = shadowStyleData.distance;
                                }
                                break;
                            case "_UnderlayDilate":
                                {
                                    fieldArray[j].Value = shadowStyleData.size;
                                }
                                break;
                            case "_UnderlaySoftness":
                                {
                                    fieldArray[j].Value = shadowStyleData.blur;
                                }
                                break;
                        }
                    }
                    GlobalSubtitleStyleData.ApplyTo(this.globalSubtitleTMP.fontMaterial);
                    break;
                }
            }

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// Same pattern for the "GLOW_ON" block's colour, offset, inner, outer and power fields.
        /// </summary>
        public void SetGlowSetting(string panelId, Glow glowStyleData)
        {
            for (int i = 0, length = GlobalSubtitleStyleData.Properties.Length; i < length; i++)
            {
                if (GlobalSubtitleStyleData.Properties[i].BlockName == "GLOW_ON")
                {
                    var fieldArray = GlobalSubtitleStyleData.Properties[i].Fields;
                    for (int j = 0, count = fieldArray.Length; j < count; j++)
                    {
                        switch (fieldArray[j].FieldName)
                        {
                            case "_GlowColor":
                                {
                                    fieldArray[j].Value = glowStyleData.color;
                                }
                                break;
                            case "_GlowOffset":
                                {
                                    fieldArray[j].Value = glowStyleData.skew;
                                }
                                break;
                            case "_GlowInner":
                                {
                                    fieldArray[j].Value = glowStyleData.innerGlow;
                                }
                                break;
                            case "_GlowOuter":
                                {
                                    fieldArray[j].Value = glowStyleData.outerGlow;
                                }
                                break;
                            case "_GlowPower":
                                {
                                    fieldArray[j].Value = glowStyleData.intensity;
                                }
                                break;
                        }
                    }
                    GlobalSubtitleStyleData.ApplyTo(this.globalSubtitleTMP.fontMaterial);
                    break;
                }
            }

            NotifyPanelObservers(panelId);
        }

        /// <summary>
        /// `x` and `y` are fractions of the player area, with 0.5 at the centre. They are stored
        /// even when the "[Area]" child is missing and the method returns early.
        /// </summary>
        public void SetSubtitlePosition(string panelId, Position2DType type, float x, float y)
        {
            SubtitlePositionType = type;
            GlobalSubtitlePositionX = x;
            GlobalSubtitlePositionY = y;

            var subtitlesTransform = m_Player.transform;
            RectTransform trans;
            var srtArea = subtitlesTransform.Find("[Area]");
            if (srtArea != null)
            {
                trans = srtArea as RectTransform;
            }
            else
            {
                EvravelDebug.LogError("未找到全局字幕区域");
                return;
            }

            trans.anchorMin = trans.anchorMax = Vector2.one * 0.5f; //锚点设置为中间
            RectTransform parentTrans = m_Player.GetComponent<RectTransform>();
            //计算出相对中心点的偏移量
            float offsetX = parentTrans.rect.width * (x - 0.5f);
            // Height uses the free space above the area, so y=0 and y=1 put its edge at the
            // parent's edge: parent 1080 and area 200 with y=0.1 give 880 × -0.4 = -352.
            // Horizontally, a width of 1920 with x=0.5 gives 0.
            float offsetY = (parentTrans.rect.height - trans.rect.height) * (y - 0.5f);
            trans.anchoredPosition = new Vector2(offsetX, offsetY);
            NotifyPanelObservers(panelId);
        }

        public void ActivePropertiesMonitor()
        {
            properties.activeMonitor();
        }

        public void DeactivePropertiesMonitor()
        {
            properties.deactiveMonitor();
        }

        /// <summary>
        /// 在时间线的一个时间点插入一条字幕             方便插入片段 往往使用这个的价值需要取决于当前的位置是否存在字幕内容
        /// </summary>
        public void InsertClipAt(float mStart, float mDuration = 1.5f, float minimalDuration = 0.1f)
        {
            float min;
            float max;
            var exist = test(mStart, out min, out max);
            if (exist != null)
            {
                GlobalCanvas.MessageBox("时间" + mStart.ToString("f") + "已经有内容了,无法继续创建字幕片段");
                return;
            }

            if (max - min < minimalDuration)
            {
                GlobalCanvas.MessageBox("时间空隙小于0.1秒无法创建字幕");
                return;
            }

            var expectStart = mStart;
            var expectEnd = mStart + mDuration;

            var occupied = new RangeF() { Min = min, Max = max };
            var newContent = new RangeF() { Min = expectStart, Max = expectEnd };
            var newAdjuest = adjust(occupied, newContent);
            this.Add(new Subtitle()
            {
                content = "字幕字幕字幕",
                start = newAdjuest.Min,
                end = newAdjuest.Max
            });

            ResortSubtitles();          //重新排序
        }

        /// <summary>
        /// Splits a multi-line subtitle into one subtitle per non-blank line, sharing its time by
        /// character count. The reference is kept when the text has no newline.
        /// </summary>
        internal void Divide(Subtitle reference)
        {
            var text = reference.content;

            if (!text.Contains("\n"))
            {
                GlobalCanvas.Message("不存在分段, 不用切割内容哦", MessageType.Log);
                return;
            }
            else
            {
                EvravelDebug.TipsError("应该区分光标切割和段落切割");
            }

            var start = reference.start;
            // For "ab\ncd" over 5 s this is 1 s per character. The lines get 0–2 and 2–4, because
            // newline characters take no time.
            var unitLength = (reference.end - start) / text.Length;
            var last = start;
            foreach (var str in text.Split('\n'))
            {
                var lenghtOfStr = str.Length * unitLength;
                var strAfterTrim = str.Trim();
                var durationOfStr = strAfterTrim.Length * unitLength;

                // Surrounding spaces are cut and their time split evenly on both sides: " ab " at
                // 1 s per character starts 1 s after `last` and lasts 2 s.
                var gap = lenghtOfStr - durationOfStr;
                gap *= 0.5f;
                var tempStart = last + gap;
                var tempEnd = tempStart + durationOfStr;
                last = last + lenghtOfStr;

                if (!string.IsNullOrWhiteSpace(strAfterTrim))
                {
                    Subtitle clip = new Subtitle()
                    {
                        content = strAfterTrim,
                        start = tempStart,
                        end = tempEnd,

                        TimelineID = reference.TimelineID,
                        editorAuth = reference.editorAuth
                    };
                    // New pieces are appended to the end without resorting; the reference is
                    // removed only after the loop.
                    this.Subtitles.Add(clip);
                }
            }
            this.Subtitles.Remove(reference);
            GlobalCanvas.Message("内容分段完毕.", MessageType.Log);
            timeline.UpdateVirtualView();
        }

        public Subtitle GetSubtitle(int index)
        {
            // Indexes at or past the count return null; a negative index throws from the list
            // indexer.
            if (index < Subtitles.Count)
            {
                return Subtitles[index];
            }
            else
            {
                return null;
            }
        }
        public List<Subtitle> GetSubtitles()
        {
            return Subtitles;
        }
        /// <summary>
        /// The bound cache is only updated if it has been built; `Editor.Touch` marks the document
        /// changed.
        /// </summary>
        public void Add(Subtitle subtitle)
        {
            Subtitles.Add(subtitle);
            if (subtitle.TTSObjectID != 0) boundSubtitles?.Add(subtitle);
            timeline.UpdateVirtualView();
            Editor.Touch();
        }
        public void Remove(Subtitle subtitle)
        {
            Subtitles.Remove(subtitle);
            boundSubtitles?.Remove(subtitle);
            timeline.UpdateVirtualView();
            Editor.Touch();

            // With no subtitles left, the properties drawer loses its provider.
            if (Subtitles.Count == 0)
            {
                Editor.PropertiesDrawer.Provider = null;
            }
        }

        /// <summary>
        /// Binds the voice to `properties.Current`, after first aligning the times in
        /// `SyncTimeRange`.
        /// </summary>
        internal void AddBindVoice(TTSAudioClip voiceData)
        {
            Subtitle subtitle = properties.Current;

            SyncTimeRange(subtitle, voiceData);

            subtitle.TTSObjectID = voiceData.ObjectID;
            // The list is built from the file here when no one has built it yet; that takes in
            // this subtitle too, as its id is already set.
            if (boundSubtitles == null)
            {
                InitBoundSubtitles();
            }
            if (!boundSubtitles.Contains(subtitle)) boundSubtitles.Add(subtitle);
        }

        /// <summary>
        /// 假如给文字绑定了配音, 那么字幕就会以语音的时间为准
        /// 假如配音占用之后的字幕时间, 则内容无法完全显示
        /// 这个时候就需要把对应的字幕往后移动, 直到文字被显示
        /// </summary>
        /// <param name="subtitle">字幕对象</param>
        /// <param name="voiceData">语音</param>
        private void SyncTimeRange(Subtitle subtitle, TTSAudioClip voiceData)
        {
            // The voice moves to the subtitle's start, keeping its own length. If it ends no later
            // than the clip, the subtitle is shortened to match. Otherwise later subtitles are
            // pushed back by the overrun and the subtitle is extended: subtitle 10–12 with a 3 s
            // voice becomes 10–13, and subtitles after it move 1 s later.
            TimelineSubtitleClip subtitleClip = timeline.GetClip(subtitle);
            if (subtitleClip == null)
            {
                EvravelDebug.LogError($"获取字幕时间轴片段{subtitle?.content}失败");
                return;
            }

            var ttsDuration = voiceData.end - voiceData.start;     /// 语音的时长

            //在UI用户点击绑定时 会将语音设为字幕对应的长度
            voiceData.start = subtitle.start;
            voiceData.end = voiceData.start + ttsDuration;

            if (voiceData.end <= subtitleClip.EndTime)
            {
                //语音比较短的情况 直接对齐之后需要播放的字幕即可
                subtitleClip.EndTime = voiceData.end;
                subtitle.end = voiceData.end;
            }
            else
            {
                //计算出移动后的终点
                var occupiedDuration = voiceData.end - subtitle.end;

                //需要同步修改绑定的超过当前时间轴范围的字幕
                MoveClip(subtitle, occupiedDuration);

                subtitleClip.EndTime += occupiedDuration;
                subtitle.end += occupiedDuration;
            }
        }

        /// <summary>
        /// 向后移动一个指定时间长度
        /// </summary>
        private void MoveClip(ClipRange occupiedData, float occupiedDuration)
        {
            float a = occupiedData.end;
            float b = occupiedData.end + occupiedDuration;
            bool found = ClipRangeHelper.IsExistClip(Subtitles, a, b, out Subtitle alreadyData);

            if (!found) return;

            MoveClip(alreadyData, occupiedDuration);

            TimelineSubtitleClip timelineClip = timeline.GetClip(alreadyData);
            timelineClip.StartTime = timelineClip.StartTime + occupiedDuration;
            timelineClip.EndTime = timelineClip.EndTime + occupiedDuration;

            alreadyData.start += occupiedDuration;
            alreadyData.end += occupiedDuration;
        }
        internal void RemoveBoundVoice()
        {
            // Clears the binding of the subtitle now shown in the properties panel.
            properties.Current.TTSObjectID = 0;
            boundSubtitles?.Remove(properties.Current);
        }

        /// <summary>
        /// Linear scan of the bound cache, built first if needed.
        /// </summary>
        internal bool IsVoiceBound(int voiceID)
        {
            if (boundSubtitles == null)
            {
                InitBoundSubtitles();
            }
            for (int i = 0, count = boundSubtitles.Count; i < count; i++)
            {
                if (boundSubtitles[i].TTSObjectID == voiceID)
                    return true;
            }
            return false;
        }



        /// <summary>
        /// 暂停内容的预览
        /// </summary>
        /// <param name="reference"></param>
        internal void PausePreview(SubtitleListPanelLi reference)
        {

            EvravelDebug.TipsWarning("结束预览内容");
        }


        internal void Preview(SubtitleListPanelLi reference)
        {
            EvravelDebug.TipsWarning("预览内容");
        }


        /// <summary>
        /// Comparer used by `ResortSubtitles` to order by start time.
        /// </summary>
        int sortSubtitleAsStartTime(Subtitle x, Subtitle y)
        {
            return x.start.CompareTo(y.start);
        }

        private void openSubtitlesWindow()
        {
            GlobalCanvas.Singleton.OpenSubtitlesWindow();
        }

        /// <summary>
        /// Caps the new length at the gap length and pulls the start earlier if the end would pass
        /// the gap's end. Gap 2–5 with request 4–5.5 keeps length 1.5 and gives 3.5–5.
        /// </summary>
        RangeF adjust(RangeF a, RangeF b)
        {
            float lengthA = a.Max - a.Min;
            float lengthB = b.Max - b.Min;
            lengthB = Math.Min(lengthA, lengthB);

            float expectStart = a.Max - lengthB;
            // Taking the minimum keeps the clip start no later than requested, and only shifts it
            // earlier when the end would go past a.Max; it never starts before the gap.
            expectStart = Mathf.Max(a.Min, Mathf.Min(b.Min, expectStart));

            return new RangeF() { Min = expectStart, Max = expectStart + lengthB };
        }

        /// <summary>
        /// Returns the subtitle covering the point, with both ends inclusive. Otherwise `min` and
        /// `max` become the nearest end before and start after, within the default range 0–65535.
        /// With subtitles 0–2 and 3–4, point 2.5 yields 2 and 3.
        /// </summary>
        Subtitle test(float point, out float min, out float max)
        {
            min = 0;
            max = 65535;

            for (int i = 0; i < subtitleCount; i++)
            {
                Subtitle sub = Subtitles[i];

                // 找到重合的时间轴片段
                if (sub.start <= point && sub.end >= point)
                {
                    return sub;
                }
                else if (sub.end <= point)
                {
                    min = Mathf.Max(min, sub.end);
                }
                else if (sub.start >= point)
                {
                    max = Mathf.Min(sub.start, max);
                }
            }

            return null;
        }
    }

    /*
     * 导入和导出有关的代码
     */
    public partial class SubtitlesModule
    {
        /// <summary>
        /// Holds the list and the global subtitle settings that are saved.
        /// </summary>
        private VisionFileSrt m_File;

        /// <summary>
        /// 从文件里面加载字幕数据到内存
        /// </summary>
        /// <param name="file"></param>
        internal void LoadFromFile(VisionFileSrt file)
        {
            // The file is replaced and the timeline redrawn even when its list is empty. In that
            // case the styles and position are simply not applied.
            m_File = file;
            // Dropping the cache makes the next bound-voice query rebuild it from the new list.
            boundSubtitles = null;
            var srtList = file?.list;
            timeline.UpdateVirtualView();

            if (srtList == null || srtList.Count == 0)
            {
                return;
            }

            //样式
            SetFontStats("", file.fontStyle);

            // Empty panel ids refresh every panel. The style is applied after the font stats, so
            // it lands on the newly set font's material.
            SetSubtitleStyle("", file.TMProStyle);

            //位置
            SetSubtitlePosition("", file.positionType, file.horizontalPostion, file.verticalPostiion);
        }
        /// <summary>
        /// Reads the JSON settings file and copies only its TMPro style into the existing global
        /// style object. The text component and panels are not updated here, and a missing file
        /// throws from File.ReadAllText.
        /// </summary>
        internal void LoadSettingsFromFile(string fileName)
        {
            var fileAfterUupgrade = VisionHelper.ToObject<VisionFileSrtSetting>(File.ReadAllText(fileName));

            EvravelDebug.Tips("从旧版本的内容中重载形象样式");
            var srtSetting = fileAfterUupgrade.TMProStyle;

            EvravelDebug.TipsWarning("字幕的属性样式文件需要升级");

            GlobalSubtitleStyleData.ReadFrom(srtSetting);
        }

        /// <summary>
        /// 从MDS文件里面获取字幕设置对象
        /// </summary>
        /// <returns></returns>
        internal VisionFile GetSubtitleSettings()
        {
            try
            {
                this.MainFile.isAdvance = true;
                this.MainFile.PositionY = GetSrtLocationY();
                this.MainFile.Anchor = 7;
                this.MainFile.TMProStyle = this.GlobalSubtitleStyleData;
                this.MainFile.FontColor = this.globalSubtitleTMP.color;

                m_File.fontStyle = GlobalSubtitleFontData;
                m_File.positionType = SubtitlePositionType;
                m_File.horizontalPostion = GlobalSubtitlePositionX;
                m_File.verticalPostiion = GlobalSubtitlePositionY;
            }
            catch (Exception ex)
            {
                GlobalCanvas.Message("写入字幕的样式信息发生了错误.", MessageType.Error);
                Program.HandleException(ex);
            }

            return MainFile;
        }

        private float GetSrtLocationY()
        {
            // Always 0, so the saved PositionY is 0.
            return 0;
        }
    }
}
