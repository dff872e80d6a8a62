/*
 * Coordinates whiteboard objects in the editor. Prepare turns a scene GameObject into a
 * BuildBoardController and pairs it with a TimelineBuildBoard, registering both in this module's
 * lists and in the editor's scene root and timeline system. These lists back saving, editor
 * activation and audio export. Restoring reads a saved JSON config, resolves the board's asset
 * path by hash, and applies the saved transform and timeline data only after asynchronous loading
 * produces the controller. ListAudioBehaviour walks each live board's stages with cumulative start
 * times and queues extracted WAV tracks on the mixer.
 */
using FFmpegWrapper;
using Vision.MovieDirector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using LitJson;
using TriLibCore.SFB;
using UnityEngine;
using PeldaRel.Assets.Core.PeldaRel.Module.BuildBoard.Datas;
using PeldaRel.BuildBoard;
using PeldaRel.Common;
using PeldaRel.Datas;
using PeldaRel.EditorUI;
using PeldaRel.FIleBrowser;
using PeldaRel.Module.Core;
using PeldaRel.SaveAndLoad;
using PeldaRel.TextureCaches;
using PeldaRel.Timelines;
using PeldaRel.UI;
using static PeldaRelEditor;

using Debug = EvravelDebug;
using Action = System.Action;
using UnityEngine.Rendering;
using System.Diagnostics;


namespace PeldaRel.Module
{
    public class BuildBoardModule : HotkeyModule, IVisionFilesProvider
    {
        /// <summary>
        /// Exposes the pool created in the constructor; the private field is only assigned there.
        /// </summary>
        public VideoTexturePool TextureCachePool => texPool;
        BuildBoardFloatingPanel floatingPanel;

        /// <summary>
        /// 视频缓冲池
        /// </summary>
        VideoTexturePool texPool;
        TimelineBuildBoardClipUI timelineClipPrefab;
        /// <summary>
        /// Every controller created by Prepare, in creation order; entries are only ever added, so
        /// deleted boards stay listed and are skipped through MarkAsDestroyed instead.
        /// </summary>
        readonly List<BuildBoardController> controllers = new List<BuildBoardController>();
        /// <summary>
        /// Timelines paired with the controllers; MarkDestroy removes or re-adds entries here as
        /// boards are hidden or shown again.
        /// </summary>
        readonly List<TimelineBuildBoard> timelines = new List<TimelineBuildBoard>();
        public BuildBoardModule()
        {
            ModuleName = "白板模块";
            texPool = new VideoTexturePool();
            floatingPanel = new BuildBoardFloatingPanel();
            // The module starts inactive; ActiveEditor is what sets Actived to true.
            Actived = false;
        }


        public override void UpdateModule()
        {
            base.UpdateModule();
        }

        protected override void QuickExit()
        {
            base.QuickExit();
            // After the base exit runs, the board editor's active actor is released as well.
            Editor.BuildBoardEditor.OnClickDeactiveActor();
        }


        //---------------------------------------------------------------
        //  Module :: Floating Panel 
        //---------------------------------------------------------------
        #region Module
        public void EnableFloatingPanel(BuildBoardController panel)
        {
            // The target is assigned before Draw, so the panel already reports this board's
            // position, focus and buttons when it is drawn.
            floatingPanel.target = panel;
            UIMgr.EditorPage.FloatingToolBar.Draw(floatingPanel);
        }
        #endregion


        //---------------------------------------------------------------
        //  Module :: Normal Logic  
        //---------------------------------------------------------------
        #region Normal Logic
        /// <summary>
        /// 准备白板
        /// </summary>
        internal BuildBoardController Prepare(GameObject instance)
        {
            // Init runs before the controller is registered anywhere, so the scene root, the
            // module list and the timeline all receive an initialized controller.
            var ctrl = instance.AddComponent<BuildBoardController>();
            ctrl.Init();
            PeldaRelEditor.Editor.SceneRoot.Add(ctrl);
            controllers.Add(ctrl);
            // Each controller gets its own timeline, bound through setController and registered
            // both in the local list and in the editor's timeline system.
            var timeline = new TimelineBuildBoard();
            timeline.setController(ctrl);
            timelines.Add(timeline);
            PeldaRelEditor.Editor.TimelineSystem.Timelines.Add(timeline);
            return ctrl;
        }
        internal void InsertPowerPoint(BuildBoardController controller, string bucket, float duration = 2)
        {
        }
        internal void ActiveEditor(BuildBoardController target)
        {
            Actived = true;
            // Current is assigned before the editor is activated, so it already names this board
            // when ActiveEditor runs.
            PeldaRelEditor.Editor.BuildBoardEditor.Current = target;
            PeldaRelEditor.Editor.ActiveEditor(PeldaRelEditor.Editor.BuildBoardEditor);
        }
        internal void ActiveEditor(TimelineBuildBoardClipUI clipUI)
        {
            var stage = clipUI.BardData;
            // Picks the controller whose TimelineData equals the clip's board data under ==; the
            // first match wins, and no match leads to an error message.
            var find = controllers.Where(ctrl => ctrl.TimelineData == stage).FirstOrDefault();
            if (find != null)
            {
                this.ActiveEditor(find);
            }
            else
            {
                GlobalCanvas.Message("无法找到白板的控制组件,无法打开编辑器", MessageType.Error);
            }
        }

        internal EditorUI.TimelineClipUI GetPrefab()
        {
            // The clip prefab is loaded under the timeline GUI's transform on first request and
            // reused while the field stays set.
            if (timelineClipPrefab == null)
            {
                var baseRoot = Editor.TimelineGUI.transform as RectTransform;
                timelineClipPrefab = UIMgr.Load<TimelineBuildBoardClipUI>(baseRoot);
            }
            return timelineClipPrefab;
        }

        /// <summary>
        /// 导入一个白板
        /// </summary>
        internal void ImportBuildBoardFromFile()
        {
            // The browser is filtered to the vBoard extension. Loading runs as a coroutine under a
            // fixed display name, and the callback only logs; no transform or timeline data is
            // applied.
            FileBrowserUtil.Open((file) =>
            {

                CoroutineProcessor.Begin(
                    BuildBoardLoader.LoadWhiteBoardAsync(file, "测试白板", ctrl =>
                    {
                        var transform = ctrl.transform;
                        Debug.LogError("白板实例化完毕");
                    })
                );


            }, "", "", new ExtensionFilter[] { FileBrowserUtility.vBoard });
        }
        #endregion


        //---------------------------------------------------------------
        //  Module :: Save & Load Logic  
        //---------------------------------------------------------------
        #region Save & Load
        public IEnumerable<VisionFile> GetFilesToSave()
        {
            // Deferred LINQ: the destroyed-flag filter and the GetConfigFile calls run when the
            // caller enumerates, not when this method returns, so boards destroyed in between are
            // still excluded.
            var resources = controllers
                .Where(controller => !controller.MarkAsDestroyed)
                .Select(controller => controller.GetConfigFile())
            ;
            return resources;
        }
        internal void RestoreFile(string fileName)
        {
            Debug.LogError("从:" + fileName + " 中加载白板, 并且实例化");

            // data stays null when reading or parsing throws; the exception is reported, a message
            // is shown, and the null check below then skips restoration.
            BuildBoardData data = null;
            try
            {
                JsonData cfg = VisionHelper.ToObject(File.ReadAllText(fileName));
                data = BuildBoardData.CreateFrom(cfg);
            }
            catch (Exception e)
            {
                Program.HandleException(e);
                GlobalCanvas.Message("恢复白板内容失败:序列化失败," + e.Message, MessageType.Error);
            }

            if (data != null)
            {
                var md5 = data.gameobject_md5;
                var name = data.name;
                // Looks up the board asset's file path by its hash in the current scene; only the
                // path output is passed on to the loader.
                Common.AssetDatabase.CurrentScene.tryGetResource(md5, out string md5_version, out string filepath);
                CoroutineProcessor.Begin(
                    BuildBoardLoader.LoadWhiteBoardAsync(filepath, name, ctrl =>
                     {
                         var transform = ctrl.transform;
                         // Transform and timeline data are applied inside the callback because the
                         // controller exists only once the asynchronous load finishes, after
                         // RestoreFile has already returned.
                         data.transform.WriteToTransform(transform);
                         ctrl.RenewTimelineData(data);
                         Debug.LogError("白板实例化完毕");
                     })
                );
                // Logged right after the coroutine starts, before instantiation completes.
                Debug.LogError("命令整理完成, 等待实例化完毕");
            }
            else
            {
                Debug.LogError("遇到不能恢复的白板对象, 数据不可用");
            }
        }
        #endregion

        internal void Touch(BoardStage stage)
        {
        }

        /// <summary>
        /// 标记白板控制器的内容是否可见/或者不可用
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="isDestroy">指定内容不可见时应当销毁时间轴相关数据,指定true, 这时将在场景中同步删除相关的TimelineData对象</param>
        internal void MarkDestroy(BuildBoardController ctrl, bool isDestroy = false)
        {
            // The module list guards against duplicates with Contains, while the editor's timeline
            // list is added to or removed from directly; Editor.Touch runs in both branches once
            // the lists change.
            var timelineBoard = ctrl.bindTimeline;
            if (isDestroy)
            {
                if (timelines.Contains(timelineBoard))
                {
                    timelines.Remove(timelineBoard);
                }
                Editor.TimelineSystem.Timelines.Remove(timelineBoard);
            }
            else
            {
                if (!timelines.Contains(timelineBoard))
                {
                    timelines.Add(timelineBoard);
                }
                Editor.TimelineSystem.Timelines.Add(timelineBoard);
            }
            Editor.Touch();
        }
        internal IEnumerator ListAudioBehaviour(AudioMixer mixer)
        {
            // The count is captured once, so controllers appended while this coroutine is
            // suspended at a yield are not visited.
            var controllerConut = controllers.Count;

            for (int i = 0; i < controllerConut; i++)
            {
                var controller = controllers[i];
                if (controller.MarkAsDestroyed) continue;
                var board = controller.Board;
                int total = board.Stages.Count;
                // Stages play back to back from the board's start: with StartTime 5 and durations
                // 3 and 4, the stages start at 5 and 8.
                float now = board.StartTime;
                for (int index = 0; index < total; index++)
                {
                    Debug.Tips($"Flush Audio:{index}", "#F60");
                    var stage = board.Stages[index];
                    yield return getStageAudioEntry(stage, now, mixer);
                    now += stage.Duration;
                }
            }
        }

        private static IEnumerator getStageAudioEntry(BoardStage stage, float start, AudioMixer mixer)
        {
            // Only video stages contribute audio, and only when their metadata reports an audio
            // stream; other stages yield nothing.
            if (stage.Media.Type == BoardGraphicType.Video)
            {
                var video = stage.Media as BoardVideo;
                //检查是否拥有声道
                if (!video.meta.TestAudioStream()) yield break;
                var md5 = video.md5;
                Common.AssetDatabase.CurrentScene.tryGetResource(md5, out string md5_version, out string filepath);
                var ext = "wav";
                // The WAV name is the video hash plus extension, so each video is extracted once
                // into the temp folder and reused on later passes while that file stays valid.
                var audioTrack = md5 + "." + ext;
                var saveName = "temp\\" + audioTrack;
                if (!Storage.isFileValidate(saveName))
                {
                    // Extraction runs asynchronously; the exit callback sets isDone, and the
                    // coroutine polls it at the end of each frame.
                    var isDone = false;
                    FFmpegWrapper.FFMPEG_Util.TryExtractAudioFromVideo(
                        filepath, saveName, ext, (str) =>
                        {
                            if (!string.IsNullOrWhiteSpace(str))
                            {
                                Debug.Tips(str);
                            }
                        }, () =>
                        {
                            isDone = true;
                        },
                        async: true
                    );
                    while (!isDone)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                // Checked again after extraction because the process can exit without producing a
                // usable file; in that case the stage is logged and skipped.
                if (Storage.isFileValidate(saveName))
                {
                    // The clip spans the stage exactly: for start 8 and duration 4 it runs from 8
                    // to 12 at full volume with 0.1 fades. The mixer gets the bare file name, not
                    // the temp path.
                    var opt = new AudioMixOption()
                    {
                        start = start,
                        end = start + stage.Duration,
                        duration = stage.Duration,
                        filename = audioTrack,
                        volume = 1f,
                        loop = false,
                        fadein = 0.1f,
                        fadeout = 0.1f
                    };
                    mixer.Add(opt);
                }
                else
                {
                    Debug.LogError("音轨不合规: 无法使用," + saveName);
                }
            }

        }

        internal void ImportPPTFile()
        {
            // PPT import requires the board editor to be the current editor; otherwise the user is
            // told to select a board and enter its editor first, and no file browser opens.
            if (Editor.CurrentEditor != Editor.BuildBoardEditor)
            {
                MessageBox.Show("导入PPT", "未进入白板编辑器，请先选中场景中的白板，然后点击编辑按钮进入白板编辑器后再重新导入PPT。");
                return;
            }
            Debug.Log("导入PPT文件", "#0f0");
            FileBrowserUtil.OpenPPTFile(GlobalCanvas.Singleton.PPTImportPanel.LoadPPTFile);
        }
    }
    /// <summary>
    /// Floating toolbar data for one board: the module sets target before drawing, and every button
    /// callback acts on that target.
    /// </summary>
    public class BuildBoardFloatingPanel : IFloatingButtonDataProvider
    {
        internal BuildBoardController target;
        public bool IsStateChanged { get; set; }
        FloatingButtonData
            edit_obj,
            lock_obj,
            unlock_obj,
            delete;
        /// <summary>
        /// Focused only while a target is set, selected and not marked destroyed.
        /// </summary>
        public bool IsFocused => target != null && target.isSelected && !target.MarkAsDestroyed;

        /// <summary>
        /// Projects the board's world position to screen space and shifts it 100 units along y;
        /// assignments to the setter are ignored.
        /// </summary>
        public Vector2 ScreenPosition
        {
            get
            {
                Vector3 pos = target.transform.position;
                var point = PeldaRelEditor.Editor.CameraModule.WorldSpaceLocationToScreenPoint(pos);
                //施加偏移
                return point + new Vector2(0, 100);
            }
            set { }
        }

        public BuildBoardFloatingPanel()
        {
            edit_obj = new FloatingButtonData("编辑", "FloatingFunctionPanel_Animation", OnTouchEdit);
            lock_obj = new FloatingButtonData("锁定", "FloatingFunctionPanel_Lock", OnTouchLock);
            unlock_obj = new FloatingButtonData("解锁", "FloatingFunctionPanel_Unlock", OnTouchUnlock);
            delete = new FloatingButtonData("删除", "FloatingFunctionPanel_Delete", OnTouchDelete);
        }
        void OnTouchEdit()
        {
            PeldaRelEditor.Editor.BuildBoard.ActiveEditor(target);
        }
        void OnTouchLock()
        {
            // Locking and unlocking refresh the availability flags and raise IsStateChanged so the
            // toolbar can pick up the change.
            target.Locked = true;
            UpdateButtonState();
        }
        void OnTouchUnlock()
        {
            target.Locked = false;
            UpdateButtonState();
        }
        void OnTouchDelete()
        {
            PeldaRelEditor.Editor.Delete(target);
        }

        public FloatingButtonData[] GetItems()
        {
            // A locked board offers only the unlock button; an unlocked board offers edit, lock
            // and delete.
            var buttons = target.Locked ? new FloatingButtonData[] { unlock_obj } : new FloatingButtonData[] { edit_obj, lock_obj, delete };
            return buttons;
        }

        public void UpdateButtonState()
        {
            // Lock and unlock stay available; edit and delete are available only while the board
            // is unlocked.
            lock_obj.isAvailable = unlock_obj.isAvailable = true;
            edit_obj.isAvailable = delete.isAvailable = !target.Locked;
            IsStateChanged = true;
        }
    }

}
