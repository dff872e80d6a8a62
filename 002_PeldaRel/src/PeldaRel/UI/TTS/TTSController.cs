/*
 * Drives a text-to-speech panel. It loads TTS suppliers and each supplier's speaker categories
 * from remote services, and fills the supplier, category and speaker selectors on both the TTS
 * page and a subtitle dubbing panel. It also tracks the user's text and voice settings and turns
 * them into synthesized audio. The constructor starts GetData as a coroutine, which waits for the
 * data and for both UIs, then calls GetSupplier, which cascades through GetRoleType into
 * GetRoleList. Audition, apply and download all go through WaitTTSFormConfigToAudio, which runs
 * each blocking request on Task.Run while the coroutine polls a flag every frame. The shared
 * isDone field ends the waiting message boxes, and LockPnl toggles panel input around each run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Evravel.TTS.Data;
using Evravel.TTS.Data.Response;
using Evravel.TTS.Data.Role;
using Evravel.TTS.Data.Task;
using UnityEngine;
using UnityEngine.Networking;
using UnityGUIFramework.Core;
using PeldaRel.Common;
using PeldaRel.FIleBrowser;
using PeldaRel.UI;
using PeldaRel.UI.TTS;
using static PeldaRelEditor;

/// <summary>
/// tts选择界面
/// </summary>
namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// tts
    /// </summary>
    public class TTSController
    {
        /// <summary>
        /// 最大字符数
        /// </summary>
        public int maxTextLength = 800;


        /// <summary>
        /// UI
        /// </summary>
        private TTSPage page;

        /// <summary>
        /// 供应商
        /// </summary>
        private ResponseTTSServices suppliers;

        /// <summary>
        /// Speaker list last returned by the Type property; it is overwritten on each read of Type.
        /// </summary>
        private ResponseTTSSpeckerList types;

        /// <summary>
        /// Cached timestamp string. It stays empty until TimeTick computes it and is set back to
        /// empty if that fails, so the next read tries again.
        /// </summary>
        private string ts = string.Empty;
        /// <summary>
        /// Each read makes a new token request for the current UserID and logs it; the token itself
        /// is not cached.
        /// </summary>
        private string Token
        {
            get
            {
                EvravelDebug.Log("获取token", "#F00");
                return EvravelUtil.GetToken(UserID,"").data.token;
            }
        }



        /// <summary>
        /// Set true at every start of OnDrawOnlineTips and set false only on its failure paths, so
        /// it stays true after a successful update.
        /// </summary>
        internal bool IsUpdateCorlorfulDots { get; private set; } = false;

        /// <summary>
        /// A millisecond Unix timestamp computed on the first successful read and then reused, so
        /// every later read returns the same value.
        /// </summary>
        private string TimeTick
        {
            get
            {
                if (ts == string.Empty)
                {
                    try
                    {
                        ts = EvravelUtil.ComputeTimeTick_ms_Unix().ToString();
                    }
                    catch (Exception)
                    {
                        ts = string.Empty;
                    }
                }
                return ts;
            }
        }

        /// <summary>
        /// Fetches the supplier list lazily. While the fetch throws or yields null, each read tries
        /// again, so null here means the list could not be obtained on this read.
        /// </summary>
        private ResponseTTSServices Suppliers
        {
            get
            {
                if (suppliers is null)
                {
                    try
                    {
                        suppliers = EvravelUtil.GetTTSServices(null);
                    }
                    catch (Exception)
                    {
                        suppliers = null;
                    }
                }
                return suppliers;
            }
        }

        /// <summary>
        /// The logged-in user's ID as a string, or empty when nobody is logged in; token requests
        /// are made with this value.
        /// </summary>
        private string UserID
        {
            get
            {
                if (AccountCenter.IsLogin)
                {
                    return AccountCenter.User.ID.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 配音类型
        /// </summary>
        private ResponseTTSSpeckerList Type
        {
            // Returns the cached speaker list for currentService by name when one exists.
            // Otherwise it fetches the list and caches it under that name. A failed fetch returns
            // null without caching, so the next read fetches again. currentService must be set
            // before this is read.
            get
            {
                if (CheckLastType(currentService.name) != null)
                {
                    types = CheckLastType(currentService.name);
                }
                else
                {
                    try
                    {
                        types = EvravelUtil.GetSpeckerList(currentService);
                        // Entries are matched only by supplier name in CheckLastType; GetData
                        // fills the same list through EnsureOrReloadSupplierDetails.
                        lastServiceData.Add(new ServiceData(currentService.name, currentService, types));
                    }
                    catch (Exception)
                    {
                        types = null;
                    }
                }

                return types;
            }
        }



        /// <summary>
        /// Speakers of the selected category; GetRoleList and OnSelectItem index into this list.
        /// </summary>
        private List<TTSSpecker> ttsSpeakers;
        /// <summary>
        /// 供应商
        /// </summary>
        private TTSService currentService;
        /// <summary>
        /// 语音人
        /// </summary>
        private TTSSpecker currentSpecker;

        /// <summary>
        /// 当前的试听音频
        /// </summary>
        private AudioClip currentAudition;

        /// <summary>
        /// 所有音色
        /// </summary>
        private List<RoleListItem> AllItems;

        /// <summary>
        /// Item views for the dubbing panel, kept index-aligned with AllItems: entry i in both
        /// lists is given the same speaker.
        /// </summary>
        private List<RoleListItem> AllSubtitleDubbingScrollViewItems = null;

        /// <summary>
        /// GetData's UI wait loops until this is non-null and instantiated, so it must be assigned
        /// for loading to finish.
        /// </summary>
        internal SubtitleDubbingPanel SubtitleDubbingPanel { get; set; }

        //配音相关设置
        private TTSSetting currentSetting = new TTSSetting();

        //音色相关设置
        private TTSRole currentRole = new TTSRole();

        /// <summary>
        /// Result of the most recent task creation; its taskId is what the state polling queries.
        /// </summary>
        private ResponseTTSTaskResult taskResponse = null;

        /// <summary>
        /// Parameter tuple of the last audition; OnAudition compares hash codes with it to decide
        /// whether currentAudition can be replayed.
        /// </summary>
        private object lastParam = null;

        /// <summary>
        /// 缓存tts配置
        /// </summary>
        private TTSTaskConfiguration currentTTSConfig;

        /// <summary>
        /// 缓存已经访问过的供应商列表和配音类型
        /// </summary>
        private List<ServiceData> lastServiceData = new List<ServiceData>();

        #region ProxyApi
        /// <summary>
        /// Polled by the waiting message boxes. It is reset to false before each box and set true
        /// either by the completion callbacks or by the failure exits of WaitTTSFormConfigToAudio.
        /// </summary>
        private bool isDone = false;

        /// <summary>
        /// view is cast with as, so any view that is not a TTSPage leaves page null.
        /// </summary>
        public TTSController(UGUIElement view) : base()
        {
            page = view as TTSPage;
            AllItems = new List<RoleListItem>();
            AllSubtitleDubbingScrollViewItems = new List<RoleListItem>();

            // Set before InitData starts any EvravelUtil request.
            EvravelUtil.JsonProvider = new jsonParser();

            InitData();

        }
        /// <summary>
        /// 数据初始化
        /// </summary>
        public void InitData() => CoroutineProcessor.Begin(GetData(), "获取TTS控制器所需数据");
        #endregion
        /// <summary>
        /// 获取语音生产厂商列表
        /// </summary>
        public void GetSupplier()
        {
            // Returns quietly when suppliers cannot be loaded. Otherwise it builds one toggle per
            // supplier for both UIs, picks the first supplier and cascades into GetRoleType; at
            // least one supplier is assumed.
            if (Suppliers is null) return;

            List<ToggleData> toggleDatas = new List<ToggleData>();
            for (int i = 0; i < Suppliers.data.Length; i++)
            {
                ToggleData data = new ToggleData(Suppliers.data[i].name);
                toggleDatas.Add(data);
            }
            // The first supplier becomes the default, and the Type getter reads it next in
            // GetRoleType.
            this.currentService = Suppliers.data[0];
            page.supplierToggle.SetToggle(toggleDatas.ToArray());
            this.SubtitleDubbingPanel.SetDubbingSupplierToggleGroup(toggleDatas.ToArray());
            currentRole.RoleSupplier = Suppliers.data[0].code;
            GetRoleType();
        }



        /// <summary>
        /// Searches the cache by supplier name and returns the first match's speaker list, or null
        /// when that name has not been cached.
        /// </summary>
        private ResponseTTSSpeckerList CheckLastType(string name)
        {
            foreach (ServiceData serviceData in lastServiceData)
            {
                if (serviceData.name == name)
                {
                    return serviceData.types;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取语音类型
        /// </summary>
        public void GetRoleType()
        {
            // Every mention of Type below runs its getter again, either as a cache lookup or as a
            // fetch. It fills the category toggles on both UIs, selects category 0 and loads that
            // category's speakers.
            if (Type is null)
            {
                return;
            }

            List<string> list = new List<string>();
            for (int i = 0; i < Type.data.Length; i++)
            {
                list.Add(Type.data[i].name);
            }
            page.typeToggle.SetTypes(list.ToArray());
            page.typeToggle.SelectIndex = 0;
            this.SubtitleDubbingPanel.SetDubbingCategoryToggleGroup(list.ToArray());
            // Category 0 is the default, matching SelectIndex set above.
            ttsSpeakers = Type.data[0].list;
            currentRole.RoleType = Type.data[0].name;
            GetRoleList();
        }

        /// <summary>
        /// 获取换音人列表
        /// </summary>
        public void GetRoleList()
        {
            // Clears both views, then gives new data to existing item views for the first
            // ttsSpeakers.Count entries and creates new pairs only beyond AllItems.Count, so the
            // item lists only grow. E.g. with 5 cached items and 3 speakers, items 0-2 get new
            // data; with 7 speakers, items 0-4 are reused and two pairs are added.
            page.listView.ClearItems();
            this.SubtitleDubbingPanel.ClearDubbingCharacterScrollView();
            for (int i = 0; i < AllItems.Count; i++)
            {
                if (i < ttsSpeakers.Count)
                {
                    AllItems[i].Visible = true;
                    AllItems[i].SetData(ttsSpeakers[i]);
                    AllSubtitleDubbingScrollViewItems[i].Visible = true;
                    AllSubtitleDubbingScrollViewItems[i].SetData(ttsSpeakers[i]);
                }

            }

            // Starts where the reused items stop, so the body runs only when there are more
            // speakers than existing items.
            for (int i = AllItems.Count; i < ttsSpeakers.Count; i++)
            {
                RoleListItem cloneItem = new RoleListItem(ttsSpeakers[i]);
                RoleListItem cloneItemSubtitleDubbingScroll = new RoleListItem(ttsSpeakers[i]);
                page.listView.AddItem(cloneItem);
                this.SubtitleDubbingPanel.AddDubbingCharacterScrollViewItem(cloneItemSubtitleDubbingScroll);
                AllItems.Add(cloneItem);
                AllSubtitleDubbingScrollViewItems.Add(cloneItemSubtitleDubbingScroll);
            }

            // Selects speaker 0 in both views and in currentRole; this needs at least one speaker
            // in the category.
            AllItems[0].IsSelect = true;
            AllSubtitleDubbingScrollViewItems[0].IsSelect = true;
            currentRole.RoleId = ttsSpeakers[0].id;
            currentRole.RoleIconUrl = ttsSpeakers[0].portrait;
            currentRole.RoleName = ttsSpeakers[0].name;
            currentSpecker = ttsSpeakers[0];
        }


        //切换供应商
        public void OnSelectSupplier(string name)
        {
            // Matches by substring, so any supplier whose name contains the text is applied. With
            // several matches each is applied in turn and the last one wins. If a supplier's
            // speaker list cannot be loaded, the previous supplier is restored before GetRoleType
            // redraws.
            if (Suppliers is null) return;
            for (int i = 0; i < Suppliers.data.Length; i++)
            {
                if (Suppliers.data[i].name.IndexOf(name) != -1)
                {
                    var last_provider_name = currentService;
                    currentService = Suppliers.data[i];
                    // Reading Type here also fetches and caches the new supplier's list, so
                    // GetRoleType below finds it in the cache.
                    if(Type==null)
                        currentService = last_provider_name;

                    GetRoleType();
                }
            }
        }

        /// <summary>
        /// 音色类型
        /// </summary>
        /// <param name="type"></param>
        public void OnSelectType(string type)
        {
            // Finds the category by exact name and shows its speakers; an unknown name changes
            // nothing.
            for (int i = 0; i < Type.data.Length; i++)
            {
                if (Type.data[i].name == type)
                {
                    ttsSpeakers = Type.data[i].list;
                    currentRole.RoleType = type;
                    GetRoleList();
                }
            }
        }

        /// <summary>
        /// 音色选择
        /// </summary>
        /// <param name="name"></param>
        public void OnSelectItem(string name)
        {
            // Matches the speaker by exact name. With repeated names the last match is kept, and
            // an unknown name leaves the previous selection in place.
            for (int i = 0; i < ttsSpeakers.Count; i++)
            {
                if (name == ttsSpeakers[i].name)
                {
                    currentRole.RoleId = ttsSpeakers[i].id;
                    currentRole.RoleIconUrl = ttsSpeakers[i].portrait;
                    currentRole.RoleName = ttsSpeakers[i].name;
                    currentSpecker = ttsSpeakers[i];
                }
            }
        }

        /// <summary>
        /// 文字内容输入
        /// </summary>
        /// <param name="text">输入的内容</param>
        public void OnWriteText(string text)
        {
            // Audition, download and apply are enabled only while the text is non-empty.
            if (text.Length > 0)
            {
                page.audition.IsActivate = true;
                page.downloadButton.IsActivate = true;
                page.applyBtn.IsActivate = true;
            }
            else
            {
                page.audition.IsActivate = false;
                page.downloadButton.IsActivate = false;
                page.applyBtn.IsActivate = false;
            }
            // The remaining count goes negative past the limit, e.g. 850 characters shows -50; the
            // text is not truncated here.
            int remain = maxTextLength - text.Length;
            page.tipLabel.SetValue(remain);
            currentSetting.text = text;

        }


        /// <summary>
        /// 获取在线余额
        /// </summary>
        /// <returns></returns>
        public IEnumerator OnDrawOnlineTips(int retry = 5)
        {
            // Fetches usage and shows the remaining characters. Each failure waits 2 seconds and
            // recurses with one fewer retry. The default 5 allows six attempts (retry 5 down to
            // 0), and the call with -1 shows the error.
            IsUpdateCorlorfulDots = true;
            if (retry < 0)
            {
                GlobalCanvas.Message("无法获取彩点余量信息", MessageType.Error);
                IsUpdateCorlorfulDots = false;
                yield break;
            }
            int sleep = 2;
            retry--;

            // TimeTick is cached, so every attempt sends the same timestamp, while Token requests
            // a new token on each attempt.
            string ts = TimeTick;
            string token = Token;

            if (string.IsNullOrWhiteSpace(ts) || string.IsNullOrWhiteSpace(token))
            {
                GlobalCanvas.Message($"未登录,请稍后....{retry}", MessageType.Log);
                yield return new WaitForSeconds(sleep);
                yield return OnDrawOnlineTips(retry);
                yield break;
            }

            ResponseTTSUsage usageResponse = null;
            bool isFinished = false;
            string error = "";
            // The blocking query runs on a worker thread while the coroutine checks isFinished
            // each frame, so the main thread keeps rendering.
            Task.Run(() =>
            {
                try
                {
                    usageResponse = EvravelTTSUtil.QueryTTSUage(ts, token);
                }
                catch (Exception ex)
                {
                    error = "错误:" + ex.Message;
                    IsUpdateCorlorfulDots = false;
                }
                isFinished = true;
            }
            );
            while (!isFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            if (!string.IsNullOrWhiteSpace(error))
            {
                EvravelDebug.LogError(error);
            }

            // A null response or null data counts as a failure and retries the same way as the
            // login check above.
            if (usageResponse is null||usageResponse.data is null)
            {
                try
                {
                    EvravelDebug.LogError(VisionHelper.ToYaml(usageResponse)??"");
                    GlobalCanvas.Message($"网络请求错误,请稍后....{retry}", MessageType.Log);
                    IsUpdateCorlorfulDots = false;
                }
                catch (Exception ex)
                {
                    Program.HandleException(ex);
                }

                yield return new WaitForSeconds(sleep);
                yield return OnDrawOnlineTips(retry);
                yield break;
            }

            // Remaining is total minus used, e.g. 10000 total with 2500 used shows 7500 of 10000.
            int remain = usageResponse.data.totalWord - usageResponse.data.usesWord;
            int currentTotal = usageResponse.data.totalWord;
            page.onlineTipLabel.SetValue(remain, currentTotal);
            if (SubtitleDubbingPanel != null)
            {
                SubtitleDubbingPanel.SetRemainderText(remain, currentTotal);
            }
            GlobalCanvas.Message($"彩点信息更新完成", MessageType.Log);
        }

        /// <summary>
        /// 试听
        /// </summary>
        /// <param name="btn">按钮对象</param>
        public void OnAudition(IconTextButton btn)
        {
            // Locks the panel and shows a wait box until isDone is set. The audition request sends
            // only a 15-character preview, and a previous clip is replayed when the request
            // parameters have not changed.
            LockPnl(false);

            page.source.Stop();
            TTSData ttsData = CreateTTSData();

            isDone = false;
            GlobalCanvas.MessageBoxWaitting("试听语音生产中, 请稍后", () => { return isDone; }, null, "请稍后");

            string Summary;
            // E.g. a 40-character text is cut to its first 15 characters, while shorter text is
            // sent whole.
            if (currentSetting.text.Length > 15)
            {
                Summary = currentSetting.text.Substring(0, 15);
            }
            else
            {
                Summary = currentSetting.text;
            }

            Tuple<string, string, AudioFormat, string, int, int> parm = new Tuple<string, string, AudioFormat, string, int, int>(
                        currentRole.RoleId,
                        currentService.code,
                        AudioFormat.mp3,
                        currentSetting.text,
                        currentSetting.speed,
                        currentSetting.volume
                        );
            // The comparison uses the hash of the six tuple values. Intonation and the setting's
            // format are not among them, so changing only those replays the cached clip.
            if (lastParam == null || lastParam.GetHashCode() != parm.GetHashCode() || currentAudition == null)
            {
                lastParam = parm;
                this.currentTTSConfig = new TTSTaskConfiguration(
                currentRole.RoleId,
                Summary,
                currentService,
                currentSetting.volume, currentSetting.format, currentSetting.speed,
                false
                );
                CoroutineProcessor.Begin(WaitTTSFormConfigToAudio(currentTTSConfig, (AudioClip audio, TTSTask ttsTask) =>
                {
                    ttsData.task = ttsTask;
                    TTSHistoryMgr.SaveTTSHistoryData(ttsData);
                    page.historyPop.RefreshList();
                    currentAudition = audio;
                    page.source.PlayOneShot(audio);
                    LockPnl(true);
                    isDone = true;

                }), "tts试听");
            }
            else
            {
                // Replay path: no request is made, and isDone is set at once, which closes the
                // wait box.
                page.source.PlayOneShot(currentAudition);
                LockPnl(true);
                isDone = true;
            }

        }

        TTSData CreateTTSData()
        {
            TTSData ttsData = new TTSData()
            {
                setting = currentSetting,
                role = currentRole,
            };
            return ttsData;
        }


        /// <summary>
        /// 语音合成
        /// </summary>
        /// <param name="btn">按钮对象</param>
        public void OnClickApply(TextButton btn)
        {
            // Synthesizes the full text, not the 15-character preview. No cache check is made, and
            // the result goes through onTTSMixComplete to the editor, which closes the window.
            EvravelDebug.Log("应用语音合成", "#0F0");
            LockPnl(false);

            isDone = false;
            GlobalCanvas.MessageBoxWaitting("语音合成中, 请稍后", () => { return isDone; }, null, "请稍后");
            this.currentTTSConfig = new TTSTaskConfiguration(
                currentRole.RoleId,
                currentSetting.text,
                currentService,
                currentSetting.volume, currentSetting.format, currentSetting.speed,
                false
                );
            CoroutineProcessor.Begin(WaitTTSFormConfigToAudio(currentTTSConfig, onTTSMixComplete), "tts语音合成");
        }

        /// <summary>
        /// Plays and saves the result, then fires CompletedFun before the window closes and
        /// CompleteFun after isDone is set; both get the same TTSData.
        /// </summary>
        private void onTTSMixComplete(AudioClip audio,TTSTask ttsTask)
        {
            TTSData ttsData = CreateTTSData();
            ttsData.task = ttsTask;
            currentAudition = audio;
            page.source.PlayOneShot(audio);
            TTSHistoryMgr.SaveTTSHistoryData(ttsData);
            page.CompletedFun?.Invoke(ttsData);
            page.historyPop.RefreshList();
            CompletedTTSWindow(ttsData);
            isDone = true;
            page.CompleteFun?.Invoke(ttsData);
        }

        /// <summary>
        /// Hands the result to the editor's TTS module, closes the window and unlocks the panel;
        /// both new synthesis and history reuse end here.
        /// </summary>
        private void CompletedTTSWindow(TTSData data)
        {
            PeldaRelEditor.Editor.TTSModule.CreateTTS(data);
            GlobalCanvas.Singleton.CloseTTSWindow();
            LockPnl(true);
        }

        /// <summary>
        /// 历史记录
        /// </summary>
        /// <param name="data">历史数据</param>
        public void AddHistoryItem(TTSData data)
        {
            // Reuses a saved result without synthesis. OnHistory flips the popup's visibility,
            // CompletedFun fires and the window closes as after a new synthesis, but CompleteFun
            // is not invoked here.
            LockPnl(false);
            OnHistory();
            EvravelDebug.Log("使用历史音频");

            page.CompletedFun?.Invoke(data);

            CompletedTTSWindow(data);
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="btn">按钮对象</param>
        public void OnCancel(TextButton btn = null)
        {
            // Closes the window before notifying CancelFun; lock state and isDone are left as they
            // are.
            GlobalCanvas.Singleton.CloseTTSWindow();
            page.CancelFun?.Invoke();
        }

        /// <summary>
        /// 锁定面板
        /// </summary>
        /// <param name="value">是否禁用UI</param>
        private void LockPnl(bool value)
        {
            // value means enabled, so false blocks both raycasts and interaction on the page's
            // canvas group.
            page.canvasGroup.blocksRaycasts = value;
            page.canvasGroup.interactable = value;

        }

        /// <summary>
        /// Runs four steps: get a token, create the task, poll its state until an audio URL exists,
        /// then download the mp3 and decode it for the callback. If any step before the download
        /// yields null data, it unlocks the panel, sets isDone and ends without calling the
        /// callback.
        /// </summary>
        private IEnumerator WaitTTSFormConfigToAudio(TTSTaskConfiguration config, Action<AudioClip,TTSTask> callback)
        {
            bool continueOperate = false;
            string uid = UserID;
            ResponseToken response = null;


            Task.Run(() =>
            {
                try
                {
                    response = EvravelUtil.GetToken(uid, (sid) => { });
                }
                catch (Exception ex)
                {
                    EvravelDebug.LogError(ex.Message);
                }
                continueOperate = true;
            });

            while (!continueOperate)
            {
                yield return new WaitForEndOfFrame();
            }
            // Reset so the same flag can gate the task-creation wait below.
            continueOperate = false;
            if (response?.data == null)
            {
                LockPnl(true);
                isDone = true;
                yield break;
            }
            string token = response.data.token;
            // A fresh timestamp for each run, unlike the cached TimeTick.
            string ts = EvravelUtil.ComputeTimeTick_ms_Unix().ToString();


            ResponseTTSTaskResult previewPost = null;
            Task.Run(() =>
            {
                try
                {
                    previewPost = EvravelTTSUtil.CreateTTSTask(config, ts, token);
                }
                catch (Exception ex)
                {
                    EvravelDebug.LogError(ex.Message);
                }
                continueOperate = true;
            });

            while (!continueOperate)
            {
                yield return new WaitForEndOfFrame();
            }
            if (previewPost?.data == null)
            {
                LockPnl(true);
                isDone = true;
                yield break;
            }
            taskResponse = previewPost;

            TTSTask ttsTask = new TTSTask();

            bool hasAudioUrl = false;
            String AudioUrl = "";

            var taskId = taskResponse.data.taskId;
            ttsTask.TaskID = taskId;
            ResponseTTSTask res = null;
            // Polling has no delay or attempt limit; it ends when the state reports a non-blank
            // audio URL, or gives up (unlocking the panel) when a query fails.
            while (!hasAudioUrl)
            {
                bool isStateDone = false;
                res = null;


                Task.Run(() =>
                {
                    try
                    {
                        // Each poll sends a new timestamp with the same token; an exception leaves
                        // res null, which ends the run below.
                        res = EvravelTTSUtil.QueryTaskState(taskId, EvravelUtil.ComputeTimeTick_ms_Unix().ToString(), token);
                    }
                    catch
                    {
                    }
                    isStateDone = true;
                });

                while (!isStateDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (res?.data == null)
                {
                    LockPnl(true);
                    isDone = true;
                    yield break;
                }
                // A whitespace-only URL counts as not ready, just like an empty one.
                if (!string.IsNullOrWhiteSpace(res.data.audioUrl))
                {
                    hasAudioUrl = true;
                    AudioUrl = res.data.audioUrl;
                    ttsTask.OnlineUrl = res.data.audioUrl;
                    EvravelDebug.LogError($"{AudioUrl} Is Ready");
                }
            }
            var request = UnityWebRequest.Get(AudioUrl);
            // Ticks of the current time give each download its own file name under
            // Storage.DocumentRoot/TTS/Down.
            var pathName = Path.Combine(Storage.DocumentRoot, "TTS/Down", $"{DateTime.Now.Ticks}" + ".mp3");
            EvravelDebug.TipsWarning($"Download {AudioUrl} to {pathName}");
            request.downloadHandler = new DownloadHandlerFile(pathName);
            yield return request.SendWebRequest();
            // LocalUrl records the file path so history entries and OnDownload's copy can find the
            // audio.
            ttsTask.LocalUrl = pathName;

            // The saved file is read back as MPEG audio to build the clip passed to the callback.
            var r = UnityWebRequestMultimedia.GetAudioClip(pathName, AudioType.MPEG);
            yield return r.SendWebRequest();
            var audio = DownloadHandlerAudioClip.GetContent(r) ;
            callback(audio, ttsTask);
            // Refreshes the usage display after the callback has run.
            CoroutineProcessor.Begin(OnDrawOnlineTips(), "刷新用量使用信息");

        }

        /// <summary>
        /// A variant with no token step and no null checks. Task creation runs directly in the
        /// coroutine, and a recursive local coroutine polls once per second until audioUrl is
        /// non-null. Each poll reads Token, requesting a new token, but reuses the cached TimeTick.
        /// </summary>
        private IEnumerator WaitTTSFormConfigToAudioEx(TTSTaskConfiguration config, Action<AudioClip, TTSTask> callback)
        {
            TTSTask ttsTask = new TTSTask();
            bool hasAudioUrl = false;
            string AudioUrl = "";

            taskResponse = EvravelTTSUtil.CreateTTSTask(config, TimeTick, Token);
            string taskId = taskResponse.data.taskId;
            ttsTask.TaskID = taskId;
            ResponseTTSTask res = null;

            // Every poll that finds no URL adds one nested coroutine; the outer loop below only
            // waits for hasAudioUrl.
            IEnumerator QueryAudioUrl()
            {
                bool isStateDone = false;
                Task.Run(() =>
                {
                    try
                    {
                        res = EvravelTTSUtil.QueryTaskState(taskId, TimeTick, Token);
                    }
                    catch
                    {
                    }
                    isStateDone = true;
                });

                while (!isStateDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                // Only null means not ready here, so an empty string would be taken as the URL.
                if (res.data.audioUrl != null)
                {
                    hasAudioUrl = true;
                    AudioUrl = res.data.audioUrl;
                    ttsTask.OnlineUrl = res.data.audioUrl;
                }
                else
                {
                    yield return new WaitForSeconds(1);
                    yield return QueryAudioUrl();
                }
            }

            yield return QueryAudioUrl();
            while (!hasAudioUrl)
            {
                yield return new WaitForEndOfFrame();
            }
            EvravelDebug.LogError("request audio format: " + config.format);
            var request = UnityWebRequest.Get(AudioUrl);
            var pathName = Path.Combine(Storage.DocumentRoot, "TTS/Down", $"{DateTime.Now.Ticks}" + ".mp3");
            request.downloadHandler = new DownloadHandlerFile(pathName);
            yield return request.SendWebRequest();
            ttsTask.LocalUrl = pathName;

            var r = UnityWebRequestMultimedia.GetAudioClip(pathName, AudioType.MPEG);
            yield return r.SendWebRequest();
            var audio = DownloadHandlerAudioClip.GetContent(r);
            callback(audio, ttsTask);
        }

        /// <summary>
        /// Maps a slider value in 0..1 to -500..500, e.g. 0.5 gives 0 and 0.75 gives 250.
        /// </summary>
        public void OnIntonation(float value)
        {
            currentSetting.intonation = (int)(value * 1000 - 500);
        }

        /// <summary>
        /// Same mapping as intonation, e.g. 0.2 gives -300 and 1 gives 500.
        /// </summary>
        public void OnPace(float value)
        {
            currentSetting.speed = (int)(value * 1000 - 500);
        }

        /// <summary>
        /// Maps 0..1 to 10..100, e.g. 0.5 gives 55.
        /// </summary>
        public void OnVolume(float value)
        {
            currentSetting.volume = (int)(value * 90 + 10);
        }

        /// <summary>
        /// Logs and forwards to the page's BuyFun, if one is set.
        /// </summary>
        public void OnBuy(TextButton btn)
        {
            EvravelDebug.Log("购买按钮");
            page.BuyFun?.Invoke();

        }

        /// <summary>
        /// Toggles the history popup; it can be called without a button, as AddHistoryItem does.
        /// </summary>
        public void OnHistory(IconButton btn = null)
        {
            page.historyPop.SetVisible(!page.historyPop.isVisible);
        }

        /// <summary>
        /// Synthesizes the full text as mp3 into a temp file and opens the save dialog at once.
        /// Whichever finishes second moves the file: the callback if a path was already chosen,
        /// otherwise the dialog handler.
        /// </summary>
        public void OnDownload(IconButton btn)
        {
            string tempFile = Path.GetTempFileName();
            string savePath = null;
            bool audioReady = false;
            TTSData ttsData = CreateTTSData();
            this.currentTTSConfig = new TTSTaskConfiguration(
                   currentRole.RoleId,
                   currentSetting.text,
                   currentService,
                   currentSetting.volume, AudioFormat.mp3, currentSetting.speed,
                   false
                   );
            if (!string.IsNullOrEmpty(tempFile))
            {
                CoroutineProcessor.Begin(WaitTTSFormConfigToAudio(currentTTSConfig, (AudioClip audio,TTSTask ttsTask) =>
                {
                    ttsData.task = ttsTask;
                    currentAudition = audio;
                    // Copied rather than moved, so the file under TTS/Down stays where LocalUrl
                    // points for history.
                    File.Copy(ttsTask.LocalUrl, tempFile, true);
                    page.DownloadedFun?.Invoke(tempFile);
                    audioReady = true;
                    if (savePath != null)
                    {
                        Storage.Move(tempFile, savePath);
                    }
                    // The history list refreshes only after the save completes, through its
                    // callback.
                    TTSHistoryMgr.SaveTTSHistoryData(ttsData,()=> {
                        page.CheckedHistory();
                        page.historyPop.RefreshList(); });
                }), "tts下载");
            }
            else
            {
                EvravelDebug.Log("未选中下载地址");
            }
            // The save dialog opens at once, without waiting for synthesis; the file is moved to
            // the chosen path once the synthesized audio is in tempFile.
            FileBrowserUtil.SaveAudioFile((fileName) => {
                if (audioReady)
                {
                    Storage.Move(tempFile, fileName);
                }
                else
                {
                    savePath = fileName;
                }
            });
        }
        /// <summary>
        /// Loads the token, timestamp, suppliers and every supplier's speaker list on a worker
        /// thread, then waits until the page controls and the dubbing panel exist. Success means
        /// the cache holds one entry per supplier; the UI is then shown and the selection cascade
        /// starts.
        /// </summary>
        private IEnumerator GetData()
        {
            // A local flag, separate from the field of the same name that the waiting boxes use.
            bool isDone = false;
            // Data loading gets 5 seconds of game time; after that the UI shows the loading state
            // and the whole load restarts after 1 second, once the previous load has ended.
            float timeOut = Time.time + 5;
            var loadTask = Task.Run(() =>
            {
                // Token is requested only to check that it is non-empty. Suppliers may fetch here,
                // and the loop then reads the backing field it filled.
                if (Token != string.Empty && TimeTick != string.Empty && Suppliers != null)
                {
                    int count = suppliers.data.Length;
                    for (int i = 0; i < count; i++)
                    {
                        EnsureOrReloadSupplierDetails(suppliers.data[i]);
                    }
                    // Fails when any supplier's list could not be fetched. E.g. 3 suppliers with 2
                    // cached leaves isDone false, and the wait runs until the timeout.
                    if (lastServiceData.Count == count)
                    {
                        isDone = true;
                    }
                }
            });

            while (!isDone)
            {
                yield return new WaitForEndOfFrame();
                if (timeOut < Time.time)
                {
                    break;
                }
            }

            // The ?.Element && checks rely on UnityEngine.Object's bool conversion, which is false
            // for null or destroyed objects.
            Func<bool> uifinished = () =>
            {
                return  page.loadingPnl?.Element &&
                        page.supplierToggle?.Element &&
                        page.typeToggle?.Element &&
                        page.listView?.Element &&
                        page.remainTips?.Element;
            };

            while ( !uifinished() ||
                    SubtitleDubbingPanel == null ||
                    !SubtitleDubbingPanel.IsInstantiated)
            {
                yield return new WaitForEndOfFrame();
            }

            if (isDone)
            {
                SetRelatedDubbingUIActive(true);
                GetSupplier();
                // GetSupplier already cascades through GetRoleType; these two calls select the
                // first supplier again by name and rebuild its categories.
                OnSelectSupplier(currentService.name);
                GetRoleType();
            }
            else
            {
                EvravelDebug.Log("获取数据超时");
                SetRelatedDubbingUIActive(false);
                yield return new WaitForSeconds(1);
                // Waits for the previous load task to end, so the retry's load does not run
                // alongside it.
                while (!loadTask.IsCompleted)
                {
                    yield return new WaitForEndOfFrame();
                }
                yield return GetData();
            }
        }

        private void EnsureOrReloadSupplierDetails(TTSService data)
        {
            // Fetches a supplier's speaker list only if its name is not cached. The second lookup
            // keeps a duplicate out if the Type getter cached the same name in the meantime.
            // Failures are swallowed, leaving the name uncached for the next load.
            if (lastServiceData.Find(ser_data => string.Equals(ser_data.name, data.name)) == null)
            {
                try {
                    ResponseTTSSpeckerList details = EvravelUtil.GetSpeckerList(data);
                    if (lastServiceData.Find(ser_data => string.Equals(ser_data.name, data.name)) == null)
                    {
                        lastServiceData.Add(new ServiceData(data.name, data, details));
                    }
                }
                catch { }
            }
            
        }

        private void SetRelatedDubbingUIActive(bool value)
        {
            // The loading panel is shown exactly when the other controls are hidden, on this page
            // and on the dubbing panel.
            page.loadingPnl.Element.gameObject.SetActive(!value);
            page.supplierToggle.Element.gameObject.SetActive(value);
            page.typeToggle.Element.gameObject.SetActive(value);
            page.listView.Element.gameObject.SetActive(value);
            page.remainTips.Element.gameObject.SetActive(value);
            this.SubtitleDubbingPanel.SetRelatedDubbingUIActive(value);
        }
    }
}
