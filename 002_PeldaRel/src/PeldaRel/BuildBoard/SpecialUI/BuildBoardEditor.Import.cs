/*
 * Adds local image and video files to the Current board as stages. The file-browser callbacks pass
 * index 9999, and InsertMediaFileToCurrentWithIndex checks the path and chooses by extension.
 * Images are inserted at once. Videos go through a coroutine that parses metadata on a worker
 * task, extracts a thumbnail frame with FFmpeg, and then builds the stage. After an indexed
 * insert, every stage's Index is renumbered to match its position.
 */
using FFmpegWrapper;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using TriLibCore.SFB;

using UnityEngine;

using PeldaRel.Datas;
using PeldaRel.FIleBrowser;
using PeldaRel.UI;

namespace PeldaRel.BuildBoard.SpecialUI
{
    partial class BuildBoardEditor
    {
        public void ImportImageToCurrentScene()
        {
            FileBrowserUtil.OpenImageFile(new OnFileBrowserConfirmFile(importImage));
        }

        public void ImportVideoToCurrentScene()
        {
            FileBrowserUtil.Open(new OnFileBrowserConfirmFile(importVideo), "白板媒体文件", "选择媒体文件", new[] { FileBrowserUtility.boardMedias });
        }

        private void importVideo(string file)
        {
            // 9999 is at least the stage count of any board with fewer stages than that, so the
            // stage is appended.
            InsertMediaFileToCurrentWithIndex(file, 9999);
        }

        private void importImage(string file)
        {
            InsertMediaFileToCurrentWithIndex(file, 9999);
        }

        /// <summary>
        /// Empty or unreadable paths stop with a message. The extension is lowercased, so ".PNG" is
        /// accepted. The file name without its extension becomes the stage description.
        /// </summary>
        public void InsertMediaFileToCurrentWithIndex(string file, int index)
        {

            if (string.IsNullOrEmpty(file))
            {
                UI.GlobalCanvas.MessageBox("未选择文件");
                return;
            }

            if (!File.Exists(file))
            {
                UI.GlobalCanvas.MessageBox("无法访问:" + file);
                return;
            }

            var ext = Path.GetExtension(file);

            var file_name = Path.GetFileNameWithoutExtension(file);
            switch (ext.ToLower())
            {
                case (".png"):
                case (".jpg"):
                case (".jpeg"):
                    {
                        InsertImage(file_name, file, index);
                        break;
                    }
                case (".mp4"):
                case (".m4v"):
                case (".avi"):
                case (".flv"):
                    {
                        InsertVideo(file_name, file, index);
                        break;
                    }
                default:
                    UI.GlobalCanvas.MessageBox("不支持的文件格式:" + ext);
                    break;
            }
        }

        private void InsertVideo(string assetName, string file, int index)
        {
            CoroutineProcessor.Begin(this.InsertVideoAsync(assetName, file, index), "");
        }

        private IEnumerator InsertVideoAsync(string assetName, string file, int index)
        {
            var title = "加载视频到场景";
            progress(title, "准备加载视频,请稍候...", 0);

            // Waits two frames after showing the progress bar before the parsing starts.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            var load_su = false;
            VideoMetadata meta = null;
            // TryParseVideoMeta runs on the thread pool while this loop polls each frame. load_su
            // and meta are read only after the task has completed.
            var tsk = Task.Run(() => { load_su = FFMPEG_Util.TryParseVideoMeta(file, out meta); });

            while(!tsk.IsCompleted)
            {
                yield return new WaitForEndOfFrame();
            }

            progress(title, "准备加载视频,请稍候...", 0.1f);
            // If parsing fails, the progress bar is cleared, an error is shown, and no stage is
            // added.
            if (!load_su)
            {
                global::PeldaRelEditor.Editor.Utility.ClearProgressBar();
                this.loadVideoAssetsError(file);

            }
            else
            {
                // The short id names both the stage and its thumbnail file under
                // DocumentRoot/thumbnails.
                var stageid = UidGenerator.GetShortId();
                var thumbnail_location = Path.Combine(Storage.DocumentRoot, "thumbnails", "video_thumbnail_" + stageid + ".jpg");
                Storage.EnsureFolderByFile(thumbnail_location);

                // The frame is cut at 3 s. A video shorter than that is cut at its middle, so a 2
                // s clip is cut at 1 s. If the duration is unknown, the cut is at 1 s.
                var cutPos = 3.0f;

                if (meta.Duration.HasValue)
                {
                    if (cutPos > meta.Duration.Value.TotalSeconds)
                    {
                        cutPos = (float)meta.Duration.Value.TotalSeconds * 0.5f;
                    }
                }
                else
                {
                    cutPos = 1;
                }


                var extraExit = false;
                // The completion callback sets extraExit, and the loop below polls it each frame
                // until FFmpeg finishes.
                FFMPEG_Util.TryExtractAFrame(file, thumbnail_location, cutPos, null, () =>
                {
                    extraExit = true;
                }, true, null, 144);

                while (!extraExit)
                {
                    yield return new WaitForEndOfFrame();
                }

                progress(title, "准备加载视频,请稍候...", 0.9f);
                // The 4x4 size is only a starting value; LoadImage resizes the texture to the
                // decoded JPEG.
                Texture2D thumbnail = new Texture2D(4, 4);
                thumbnail.LoadImage(File.ReadAllBytes(thumbnail_location));

                var stage = CreateVideoStage(assetName, file, index, stageid, thumbnail, meta);
                // An index past the end appends; any other index inserts at that position.
                if (index >= this.Current.GetStageCount())
                {
                    this.Current.InsertStage(stage);
                }
                else
                {
                    this.Current.InsertStageAt(stage, index);
                }

                // Renumbering keeps Index equal to position. Inserting at 1 into [A,B] gives A=0,
                // new=1, B=2.
                var totalStageCount = this.Current.GetStageCount();
                for (int i = 0; i < totalStageCount; i++)
                {
                    this.Current.Get(i).Index = i;
                }

                global::PeldaRelEditor.Editor.Utility.ClearProgressBar();
            }
        }

        /// <summary>
        /// Picks the cut position the same way as InsertVideoAsync. It calls TryExtractAFrame with
        /// no completion callback and reads the JPEG as soon as the call returns.
        /// </summary>
        private static Texture2D ExtraThumbnail(string file, VideoMetadata meta, string stageid)
        {
            var thumbnail_location = Path.Combine(Storage.DocumentRoot, "thumbnails", "video_thumbnail_" + stageid + ".jpg");
            Storage.EnsureFolderByFile(thumbnail_location);

            var cutPos = 3.0f;

            if (meta.Duration.HasValue)
            {
                if (cutPos > meta.Duration.Value.TotalSeconds)
                {
                    cutPos = (float)meta.Duration.Value.TotalSeconds * 0.5f;
                }
            }
            else
            {
                cutPos = 1;
            }

            FFMPEG_Util.TryExtractAFrame(file, thumbnail_location, cutPos, null, null, false, null, 144);
            Texture2D thumbnail = new Texture2D(4, 4);
            thumbnail.LoadImage(File.ReadAllBytes(thumbnail_location));

            return thumbnail;
        }

        private void loadVideoAssetsError(string file)
        {
            UI.GlobalCanvas.MessageBox($"视频内容导入失败,文件是:{file},存在暂不支持的格式");
        }

        /// <summary>
        /// The image version of the insert: it runs without a coroutine, then inserts and renumbers
        /// the same way as videos.
        /// </summary>
        private void InsertImage(string assetName, string file, int index)
        {
            var stageid = UidGenerator.GetShortId();


            var stage = CreateImageStage(assetName, file, stageid, index);
            if (index >= this.Current.GetStageCount())
            {
                this.Current.InsertStage(stage);
            }
            else
            {
                this.Current.InsertStageAt(stage, index);
            }

            var totalStageCount = this.Current.GetStageCount();
            for (int i = 0; i < totalStageCount; i++)
            {
                this.Current.Get(i).Index = i;
            }
        }

        /// <summary>
        /// Cloud assets get a "云:" prefix on their description.
        /// </summary>
        private void AddImageStage(Evravel.AnimizRest.AnimizAssetInfo asset, string file)
        {
            AddImageStage("云:" + asset.name, file);
        }

        /// <summary>
        /// Appends at index = the current count and does not renumber the other stages.
        /// </summary>
        private void AddImageStage(string assetName, string file)
        {
            var stageid = UidGenerator.GetShortId();
            int index = this.Current.GetStageCount();
            var stage = CreateImageStage(assetName, file, stageid, index);
            this.Current.InsertStage(stage);
        }

        private static BoardStage CreateVideoStage(string assetName, string file, int index, string stageid, Texture2D thumbnail, VideoMetadata meta)
        {
            var vid = new BoardVideo(file)
            {
                StageUID = stageid,
                meta = meta,
                VideoThumbnail = thumbnail
            };

            // The clip length comes from the metadata and is capped with a warning, so a 45 s
            // video gets a 30 s duration.
            var videolen = vid.GetVideoDurationFromMeta();
            if (videolen > 30)
            {
                GlobalCanvas.Message("视频超过30秒,自动限定在30秒以内", MessageType.Warning);
                videolen = 30;
            }

            return new BoardStage
            {
                Index = index,
                Description = assetName,
                Duration = videolen,
                StageUID = stageid,
                Media = vid
            };
        }

        /// <summary>
        /// Image stages start at 2 seconds, and the BoardImage shares the stage's id.
        /// </summary>
        private static BoardStage CreateImageStage(string assetName, string file, string stageid, int index)
        {
            return new BoardStage
            {
                Index = index,
                Description = assetName,
                Duration = 2.0f,
                StageUID = stageid,
                Media = new BoardImage(file) { StageUID = stageid }
            };
        }
    }
}
