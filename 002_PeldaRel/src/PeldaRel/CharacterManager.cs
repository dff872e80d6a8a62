/*
 * Keeps track of a scene's characters and the editor state built around them: a timeline per
 * character, the loading of role files, deletion through the history, and the binding of voice
 * clips to dialog clips. RestoreRoles counts the character files in the cache and starts a restore
 * for each. Every outcome lowers roleLoads, which WaitRolesLoadFinished polls.
 * CreateRoleContentFile feeds a queue that one coroutine drains; it reads a file's asset bundle
 * until one read succeeds, caches that result by path, and rebuilds every character's bound
 * dialogs when the queue empties. Dialog editing and voice binding share one
 * RoleDialogPropertiesProvider, so GetDialogProperties must have run before AddBindVoice,
 * RemoveBoundVoice or RefreshDialogTimeline.
 */
using CalraRio.FIO;
using CalraRio.Unity;
using Evravel;
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using Vision.MovieDirector;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using PeldaRel.Common;
using PeldaRel.FIleBrowser;
using PeldaRel.Module;
using PeldaRel.Module.Core;
using PeldaRel.RoleModule.Properties;
using PeldaRel.Timelines;
using PeldaRel.UI;
using YamlDotNet.Serialization;
using static PeldaRel.Common.AssetDatabase;

namespace PeldaRel
{
    /// <summary>
    /// Editor module holding the scene's character list. A character is in that list only while it
    /// is registered, and SetCharacterActive adds or removes it as it is shown or hidden.
    /// </summary>
    public class CharacterManager : EditorModule
    {
        /// <summary>
        /// 本场景加载的角色列表
        /// </summary>
        public List<CharacterBehaviour> Roles => characters;

        //角色时间轴.
        Dictionary<CharacterBehaviour, TimelineCharacter> timelinesMy
            = new Dictionary<CharacterBehaviour, TimelineCharacter>();

        #region Field
                /// <summary>
                /// 角色数据
                /// </summary>
        List<CharacterBehaviour> characters
            = new List<CharacterBehaviour>();


        /// <summary>
        /// Created on first use by ShowQuickOptions and reused after that, so only one role's quick
        /// options are live at a time.
        /// </summary>
        CharacterFloatingFunctions roleFloatPanel;
        /// <summary>
        /// Successful read tasks keyed by file path; a path found here is not read again, and its
        /// cached result goes to later callbacks. Failed reads are not stored, so a later request
        /// for the same path tries the file again.
        /// </summary>
        Dictionary<string, ReadRoleTask> loadedTask;

        /// <summary>
        /// Pending read requests, created on the first CreateRoleContentFile call.
        /// </summary>
        Queue<ReadRoleTask> queue;

        /// <summary>
        /// Non-null while the queue coroutine runs. CreateRoleContentFile starts a coroutine only
        /// when this is null, and the coroutine clears it once the queue is empty.
        /// </summary>
        IEnumerator processingQueue;

        /// <summary>
        /// Lowered from several places: onCreateCharacter, the two failure returns of
        /// InstanceRoleWithFile, and the failure branch of the queue coroutine.
        /// </summary>
        int roleLoads;

        #endregion

        #region Unity FLow

        /// <summary>
        /// True only for the duration of the Instantiate call in ClonePreview, so
        /// EnsureTimelineForCharacter returns null to anything the clone triggers while it is being
        /// created.
        /// </summary>
        bool isDuplicating;

        /// <summary>
        /// Success path of InstanceRoleWithFile: counts the just-instantiated role as a finished
        /// load.
        /// </summary>
        internal void onCreateCharacter(CharacterBehaviour ctrl)
        {
            roleLoads--;
            EvravelDebug.TODO("已经加载了一个角色,可以此处问他做一些操作.");
        }

        #endregion

        /// <summary>
        /// Re-targets the shared panel to role and refreshes its buttons before returning it, so a
        /// caller still holding an earlier return value now sees the new role.
        /// </summary>
        public IFloatingButtonDataProvider ShowQuickOptions(CharacterBehaviour role)
        {
            if (roleFloatPanel == null)
            {
                roleFloatPanel = new CharacterFloatingFunctions();
            }
            roleFloatPanel.InitPanel(role);
            roleFloatPanel.UpdateButtonState();
            return roleFloatPanel;
        }

        #region Public API

        bool isLoadingCharacter;
        /// <summary>
        /// Gathers every VisionFileCharacter under the editor cache root via GetFiles(true), sets
        /// the counter to their number and starts a restore for each one.
        /// </summary>
        public void RestoreRoles()
        {
            isLoadingCharacter = true;
            var childrenFiles = Editor.cache.Root.GetFiles(true);
            var toLoad = new List<VisionFileCharacter>();
            foreach (var file in childrenFiles)
            {
                if (file is VisionFileCharacter role)
                {
                    toLoad.Add(role);
                }
            }
            // Each role instantiated through onCreateCharacter, or failing to load or
            // instantiate, lowers this counter by one. WaitRolesLoadFinished ends once it reaches 0.
            roleLoads = toLoad.Count; //角色加载计数器
            if (roleLoads > 0)
            {
                // IsLoaded is set only when there is at least one role; with none it is left as it
                // was.
                Editor.SaveAndLoad.IsLoaded = true;
            }

            foreach (var role in toLoad)
            {
                RestoreAnCharacter(role);
            }

            isLoadingCharacter = false;
        }

        /// <summary>
        /// Coroutine that ends once RestoreRoles is not running and roleLoads is 0 or below; with
        /// no character files it ends at once. It ends only if every started load reports back
        /// through one of the decrements.
        /// </summary>
        public IEnumerator WaitRolesLoadFinished()
        {
            while (isLoadingCharacter)
            {
                yield return new WaitForEndOfFrame();
            }

            while (roleLoads > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The clone is renamed "preview" only after Instantiate returns, so isDuplicating covers
        /// the window in which it still carries Unity's "(Clone)" name.
        /// </summary>
        public CharacterBehaviour ClonePreview(CharacterBehaviour role)
        {
            isDuplicating = true;
            var clone = GameObject.Instantiate(role);
            clone.name = "preview";
            isDuplicating = false;
            return clone;
        }

        public void RestoreAnCharacter(VisionFileCharacter file)
        {
            RestoreAnCharacterFileAsync(file);
        }

        /// <summary>
        /// 确认临时的脚本是否已经有对应的时间轴，如果没有，现场创建一个
        /// </summary>
        public TimelineCharacter EnsureTimelineForCharacter(CharacterBehaviour Role)
        {
            if (isDuplicating)
            {
                return null;
            }

            // A timeline is created once per character, and later calls return it from the map.
            if (!timelinesMy.ContainsKey(Role))
            {
                if (Role.name == "preview")
                {
                    return null; //preview 的模型不备份
                }

                EvravelDebug.Tips($"替{Role.name}生成了一个时间轴");
                var timelineNew = new TimelineCharacter(Role);
                // Added to the editor's timeline list and to the map together, so
                // UnregisterTimeline can remove both.
                Editor.TimelineSystem.Timelines.Add(timelineNew);
                timelinesMy.Add(Role, timelineNew);
            }

            return timelinesMy[Role];
        }

        #endregion

        #region internal API

        /// <summary>
        /// Removes registered from the editor's list only when Role has a map entry. The passed
        /// timeline is removed, not necessarily the one that was mapped.
        /// </summary>
        internal void UnregisterTimeline(CharacterBehaviour Role, TimelineCharacter registered)
        {
            if (timelinesMy.ContainsKey(Role))
            {
                timelinesMy.Remove(Role);
                Editor.TimelineSystem.Timelines.Remove(registered);
            }
        }

        /// <summary>
        /// Unlike EnsureTimelineForCharacter, this adds to the editor's list without checking for
        /// an existing entry for Role.
        /// </summary>
        internal void RegisterTimeline(CharacterBehaviour Role, TimelineCharacter registered)
        {
            Editor.TimelineSystem.Timelines.Add(registered);
            timelinesMy.AddOrCover(Role, registered);
        }
        
        /// <summary>
        /// Lets the user pick a role file and imports it as an asset whose name is the prefix plus
        /// the file name without extension. For example, a picked "roles/hero.bundle" becomes
        /// "导入测试-hero", with its full path as url.
        /// </summary>
        public void ImportRoleFromFile()
        {

            //使用这个文件创建一个资产条目，并添加进动画主角的列表里
            FileBrowserUtil.OpenRoleFile((rolefile) =>
            {
                var asset = new AnimizAssetInfo
                {
                    name = "导入测试-"+ System.IO.Path.GetFileNameWithoutExtension(rolefile),
                    url = rolefile
                };

                // The import runs only when the current editor is a ConstructionEditor; otherwise
                // the null-conditional call does nothing.
                var type="role";
                (Editor.CurrentEditor as ConstructionEditor)?.ImportAssetWithAssetID(asset, type, rolefile,false);

            });
        }

        #endregion

        /// <summary>
        /// 加载角色文件中的内容
        /// 
        /// 因为AssetDeployer.CreateResourceContentFileAsync过程中可能有需要读后写的资源，需要工程
        /// 支持读后写功能,后续需要加入读后写时,需要修改对应方法
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="callback"></param>
        internal void CreateRoleContentFile(string fileName, Action<ResourceContentCharacterRawFile> callback)
        {
            if (queue == null)
            {
                queue = new Queue<ReadRoleTask>();
            }

            // Requests are always queued, even for a path already cached; the coroutine then
            // answers them from loadedTask.
            queue.Enqueue(new ReadRoleTask { file = fileName, callback = callback,
                isLoading = false, isSuccess = false
                }); //加入队列, 不管文件所处位置, 都使用通用方法

            EvravelDebug.Log("入队了角色加载任务");

            // A request made while the coroutine is running is picked up by its while loop, which
            // re-checks queue.Count after each task.
            if (processingQueue == null)
            {
                processingQueue = processingRawFileToContentFile();
                CoroutineProcessor.Begin(processingQueue,"处理角色加载队列.");
            }
        }

        /// <summary>
        /// Handles one task per loop pass. A path that is uncached and exists is read from its
        /// asset bundle into a new result. After one frame the callback gets the cached result, or
        /// the failure is logged and counted as a finished load. Requests for the same path share
        /// one result object.
        /// </summary>
        private IEnumerator processingRawFileToContentFile()
        {
            if (loadedTask == null)
            {
                loadedTask = new Dictionary<string, ReadRoleTask>();
            }
            
            while (queue.Count > 0)
            {
                var tsk = queue.Dequeue();
                var fileName = tsk.file;
                if (!loadedTask.ContainsKey(fileName))
                {
                    EvravelDebug.Tips("这是一个新的角色对象, 需要重新加载一次");
                    if (File.Exists(fileName))
                    {
                        // The checksum serves as both identifiers of the result and as the id of
                        // its raw-file content source.
                        var md5 = Common.AssetDatabase.CurrentScene.CheckMD5ForFile(fileName);
                        var loadBundleRequest = AssetBundle.LoadFromFileAsync(fileName);


                        ResourceContentCharacterRawFile result = new ResourceContentCharacterRawFile(md5, md5,new ContentSourceRawFile(md5));
                        // Drives the progress bar from the request's progress while the bundle
                        // loads; it is cleared once the request completes.
                        CoroutineProcessor.Watch(loadBundleRequest,()=> {
                            Editor.Utility.DisplayProgressBar("加载角色中...","加载角色中...",loadBundleRequest.progress);
                        });
                        yield return loadBundleRequest;
                        Editor.Utility.ClearProgressBar();
                        var roleBundle = loadBundleRequest.assetBundle;
                        // A file that exists but is not an asset bundle gives a null bundle.
                        // isSuccess is still false from the enqueue, so the jump reaches the
                        // failure branch and nothing is cached.
                        if (roleBundle == null)
                        {
                            tsk.error = "该文件不是角色对象";
                            goto loaded;
                        }
                        var roleAssets = roleBundle.LoadAllAssets();
                        
                        // Each asset goes to the handler the factory returns for it; assets with
                        // no handler are skipped.
                        foreach (var asset in roleAssets)
                        {
                            var handler =   VisionCharacterFactory.Util.GetHandler(asset);
                            handler?.Handle(asset,result);
                        }

                        // Unload(false) frees the bundle but keeps the assets already loaded from
                        // it, which the result's handlers may still refer to.
                        roleBundle.Unload(false);
                        result.CompleteItSelf();

                        tsk.isLoading = false;
                        tsk.isSuccess = true;
                        tsk.result = result;

                        // Only successful reads are cached.
                        loadedTask.Add(tsk.file,tsk);
                    }
                    else
                    {
                        EvravelDebug.LogError("找不到路径:" + fileName + " 或者该文件不是角色对象");

                        tsk.isLoading = false;
                        tsk.isSuccess = false;
                        tsk.result = null;
                        tsk.error = "文件不存在无法加载";
                    }
                }
                else
                {
                    EvravelDebug.Tips("已经是加载过的内容了");
                }

                loaded:
                yield return new WaitForEndOfFrame();

                // A path read earlier uses the cached task, so repeats are not read from disk. A
                // failed read has no cache entry and falls back to tsk itself.
                var loaded = loadedTask.ContainsKey(fileName) ? loadedTask[fileName] : tsk;
                if (loaded.isSuccess)
                {
                    var result = loaded.result;
                    // The callback comes from tsk, the request being answered, even when the
                    // result comes from the cached task.
                    tsk.callback.Invoke(result);
                }
                else
                {
                    // On failure the callback is not invoked, so the caller gets no result; the
                    // load still counts as done for WaitRolesLoadFinished.
                    EvravelDebug.LogError($"角色数据:{loaded.file}使用失败, 原因是:{loaded.error}");
                    roleLoads--;
                }
            }

            // Cleared before InitBoundDialogs, so the next CreateRoleContentFile starts a fresh
            // coroutine; InitBoundDialogs runs every time the queue empties.
            processingQueue = null;
            InitBoundDialogs();
        }

        /// <summary>
        /// 这才是真正恢复一个角色的方法
        /// </summary>
        /// <param name="file">角色文件</param>
        /// <param name="role">解析后的角色信息</param>
        private void InstanceRoleWithFile(VisionFileCharacter file, ResourceContentCharacter role)
        {
            //角色加载
            if (role.Character?.Character == null)
            {
                // Content without a character object counts as a finished load, so
                // WaitRolesLoadFinished does not wait on it.
                EvravelDebug.LogError("这个角色对象没有实体, 这是错误的. ");
                roleLoads--;
                return;
            }

            InstantiateRole(file, role, out GameObject obj, out CharacterBehaviour ctrl);

            // A failed instantiation counts the same way; each path through this method lowers
            // roleLoads exactly once.
            if (obj == null || ctrl == null)
            {
                EvravelDebug.LogError("角色对象生成失败.");
                roleLoads--;
                return;
            }

            // The instance is given its source data before onCreateCharacter counts it as loaded.
            ctrl.TellReferenceData(role);
            onCreateCharacter(ctrl);
        }

        private void RestoreAnCharacterFileAsync(VisionFileCharacter file)
        {
            // The file name is looked up from the file's guid in the current scene's asset
            // database. The loaded content is passed to InstanceRoleWithFile together with the
            // original file entry.
            var fileGuid = file.fileGuid;
            var fileName = Common.AssetDatabase.CurrentScene.CheckFileNameForMd5(fileGuid);

            ResourceContentCharacterRawFile.AsyncLoadAndDeploy(fileName, (content) =>
            {
                //程序的主线程已经进入这个方法， 此方法内容完成后，将回到Application中， 再后续需要执行的内容.

                InstanceRoleWithFile(file, content);
            });
        }

        private static void InstantiateRole(VisionFileCharacter file,
            ResourceContentCharacter role,
            out GameObject obj, out CharacterBehaviour ctrl) {

            // AssetDeployer fills both out values, and InstanceRoleWithFile treats a null in
            // either as a failure.
            AssetDeployer.InstantiateRole(file, role, out obj, out ctrl);
        }

        /// <summary>
        /// Adds roleItem's CharacterBehaviour at most once and returns it whether or not it was
        /// new.
        /// </summary>
        public CharacterBehaviour Register(GameObject roleItem) {
            var component = roleItem.RawComponent<CharacterBehaviour>();
            if(!characters.Contains(component)) {
                characters.Add(component);
            }
            return component;
        }

        internal void Delete(CharacterBehaviour character)
        {
            if (character.Locked)
            {
                GlobalCanvas.Message(character.name + "已经锁定，无法删除", MessageType.Log);
                return;
            }

            bool from = true;
            bool to = false;

            // Deletion becomes a history record on the character with states true and false. One
            // action sets it inactive, the other active again, and ConfirmDelete is passed for the
            // final step. Redo is called on the new record right away.
            Editor.History.CreateRecord(character, to, from,
                record => SetCharacterActive(record, to),
                record => SetCharacterActive(record, from),
                ConfirmDelete, null).Redo();
        }

        /// <summary>
        /// Removing a character that is not in the list does nothing.
        /// </summary>
        internal void UnRegister(CharacterBehaviour character)
        {
            if (characters.Contains(character))
            {
                characters.Remove(character);
            }
        }


        /// <summary>
        /// Shared by both history actions. Hiding sets MarkAsDestroyed, which keeps the role out of
        /// CollectRoleFiles, and removes it from characters and the scene root; showing undoes both
        /// and registers it again. It always returns true.
        /// </summary>
        private bool SetCharacterActive(Record record, bool state)
        {
            var role = record.Target as CharacterBehaviour;

            role.gameObject.SetActive(state);
            role.MarkAsDestroyed = !state;
            if (state)
            {
                this.Register(role.gameObject);
                Editor.SceneRoot.Add(role);
            }
            else
            {
                this.UnRegister(role);
                Editor.SceneRoot.Remove(role);
                Editor.PropertiesDrawer.QuickPanel(role);
            }

            Editor.Touch();

            return true;
        }

        private void ConfirmDelete(Record record)
        {
            // Destroys the record's target as a CharacterBehaviour component.
            UnityEngine.Object.Destroy(record.Target as CharacterBehaviour);
            Editor.Touch();
        }
        RoleDialogPropertiesProvider provider;
        /// <summary>
        /// Both overloads reuse one provider, renewing it with the given content or clip and role
        /// each time. The last call decides what AddBindVoice, RemoveBoundVoice and
        /// RefreshDialogTimeline act on.
        /// </summary>
        public RoleDialogPropertiesProvider GetDialogProperties(CharacterDialogContent content, CharacterBehaviour role) {
            if (provider == null) {
                provider = new RoleDialogPropertiesProvider();
        }
            provider.Renew(content);
            provider.Role = role;
            return provider;
        }

        internal RoleDialogPropertiesProvider GetDialogProperties(TimelineCharacterDialog.SubmoduleDialogClip clip, CharacterBehaviour role)
        {
            if (provider == null)
            {
                provider = new RoleDialogPropertiesProvider();
            }
            provider.Renew(clip);
            provider.Role = role;
            return provider;
        }
        /// <summary>
        /// Deferred: OnSaveFlush runs on each non-hidden role only when the sequence is enumerated,
        /// and runs again on each further enumeration.
        /// </summary>
        internal IEnumerable<VisionFile> CollectRoleFiles()
        {
            return characters.Where(r => !r.MarkAsDestroyed).Select<CharacterBehaviour, VisionFileCharacter>(role =>
            {
                role.OnSaveFlush();
                return role.ReferenceFile;
            });
        }

        internal void RefreshDialogTimeline()
        {
            provider.TouchTimeline();
        }

        internal void AddBindVoice(TTSAudioClip voiceData)
        {
            // The provider's current clip is first synced to the voice's time range, then records
            // the voice's ObjectID and joins the role's BoundDialogs. The binding happens even
            // when the sync cannot find the dialog clip.
            CharacterDialogContent dialogData = provider.CurrentClip;
            SyncTimeRange(dialogData, voiceData);
            dialogData.BoundVoiceID = voiceData.ObjectID;
            provider.Role.BoundDialogs.Add(dialogData);
        }

        TimelineCharacterDialog dialogTimeline;
        TimelineCharacterDialog.SubmoduleDialogClip dialogClip;

        /// <summary>
        /// Moves the voice to start with the dialog and keeps its length. Example: a voice at 3–5
        /// (length 2) and a dialog at 10–13 give a voice at 10–12, which fits, so the dialog and
        /// its clip now end at 12. With a dialog at 10–11 the voice ends at 12, one unit past the
        /// end; later clips in 11–12 are pushed back by 1, and the dialog ends at 12.
        /// </summary>
        private void SyncTimeRange(CharacterDialogContent dialogData, TTSAudioClip voiceData)
        {
            // Needs a timeline registered for provider.Role, since the dictionary indexer throws
            // otherwise. The timeline and clip are kept in fields for MoveClip.
            dialogTimeline = timelinesMy[provider.Role].dialogTimeline;
            dialogClip = dialogTimeline.GetClip(dialogData);
            if (dialogClip == null)
            {
                EvravelDebug.LogError("获取对话时间轴片段失败");
                return;
            }


            //声音先把长度等于对话时间轴片段， 然后调整后续时间轴
            var voiceDuration = voiceData.end - voiceData.start;
            voiceData.start = dialogData.start;
            voiceData.end = voiceData.start + voiceDuration;

            if (voiceData.end <= dialogClip.EndTime)
            {
                dialogClip.EndTime = voiceData.end;
                dialogData.end = voiceData.end;
                return;
            }

            var occupiedDuration = voiceData.end - dialogData.end;
            MoveClip(dialogData, occupiedDuration);

            dialogClip.EndTime += occupiedDuration;
            dialogData.end += occupiedDuration;
        }

        /// <summary>
        /// Pushes back the clips after occupiedData, but never moves occupiedData itself. The span
        /// checked, from its end to end plus duration, is the room it will take. Any clip
        /// IsExistClip reports there is moved by this same recursion, after the clips beyond it.
        /// Example with duration 1: A ends at 11; span 11–12 finds B at 11.5–13; span 13–14 finds C
        /// at 13.2–14; span 14–15 is free. C goes to 14.2–15, then B to 12.5–14.
        /// </summary>
        void MoveClip(ClipRange occupiedData, float occupiedDuration)
        {
            var list = dialogTimeline.List;
            float occupiedStart = occupiedData.end;
            float occupiedEnd = occupiedData.end + occupiedDuration;

            if (!ClipRangeHelper.IsExistClip<CharacterClipRange>(list,
                occupiedStart, occupiedEnd, out var existClip))
            {
                return;
            }

            //等待重复时间轴调整完成
            this.MoveClip(existClip, occupiedDuration);

            //调整对话时间轴完成
            var clip = dialogTimeline.GetClip(existClip as CharacterDialogContent);
            // The timeline clip and its data range are shifted together so they stay equal.
            clip.StartTime += occupiedDuration;
            clip.EndTime += occupiedDuration;

            existClip.start += occupiedDuration;
            existClip.end += occupiedDuration;
        }

        internal void RemoveBoundVoice()
        {
            // A BoundVoiceID of zero is what InitBoundDialogs treats as unbound.
            provider.CurrentClip.BoundVoiceID = 0;
            provider.Role.BoundDialogs.Remove(provider.CurrentClip);
        }

        /// <summary>
        /// 检查该Voice是否被角色的对话引用
        /// </summary>
        /// <param name="voiceID"></param>
        /// <returns></returns>
        internal bool IsVoiceBound(int voiceID)
        {
            // Scans only registered characters and returns on the first bound dialog that uses
            // voiceID.
            int roleCount = characters.Count;
            for (int roleIndex =0;roleIndex < roleCount;roleIndex++)
            {
                int boundDialogCount = characters[roleIndex].BoundDialogs.Count;
                for (int boundDialogIndex = 0; boundDialogIndex< boundDialogCount; boundDialogIndex++)
                {
                    if (characters[roleIndex].BoundDialogs[boundDialogIndex].BoundVoiceID == voiceID)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 填充BoundDialog
        /// </summary>
        private void InitBoundDialogs()
        {
            // For each registered character, each dialog in its file with a non-zero BoundVoiceID
            // joins BoundDialogs, and that voice's timeline in the TTS module is deleted. The
            // timeline GUI is then marked dirty.
            int roleCount = characters.Count;
            for (int roleIndex = 0; roleIndex < roleCount; roleIndex++)
            {
                List<CharacterDialogContent> contents = characters[roleIndex].ReferenceFile.GetContents<CharacterDialogContent>().Cast<CharacterDialogContent>().ToList();
                int contentsCount = contents.Count;
                for (int contentIndex = 0; contentIndex < contentsCount; contentIndex++)
                {
                    if (contents[contentIndex].BoundVoiceID != 0)
                    {
                        characters[roleIndex].BoundDialogs.Add(contents[contentIndex]);
                        Editor.TTSModule.DeleteTimeline(contents[contentIndex].BoundVoiceID);
                    }
                }
            }

            Editor.TimelineGUI.SetDirty();
        }
    }

    /// <summary>
    /// One read request. On success it is stored in loadedTask and also serves later requests for
    /// the same file, while the callback always comes from the request being answered.
    /// </summary>
    internal class ReadRoleTask
    {
        public string file { get; set; }
        public Action<ResourceContentCharacterRawFile> callback { get; set; }

        public ResourceContentCharacterRawFile result { get; set; }

        public bool isLoading { get; set; }

        public bool isSuccess { get; set; }

        public string error { get; set; }
    }
}
