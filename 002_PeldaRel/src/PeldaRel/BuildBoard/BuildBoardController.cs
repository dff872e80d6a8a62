/*
 * Drives one whiteboard object whose board holds image or video stages, played end to end from the
 * board's start time. Seek picks the stage under a timeline time and puts its texture on the panel
 * material. For video stages it also passes that stage's player, looked up by StageUID in
 * videoCaches, to the shared BuildBoardVideo. Stage edits go through editor History records, whose
 * delegates change board.Stages and refresh timelineData. m_Init finds the panel material, derives
 * the board size and aspect ratio from its texture, and creates videoController and timelineData,
 * which Seek and OnSaveFlush later use.
 */
using Vision.MovieDirector;
using PeldaRel.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel.BuildBoard.SpecialUI;
using PeldaRel.Common;
using PeldaRel.Datas;
using PeldaRel.FIleBrowser;
using PeldaRel.Properties.Core;
using PeldaRel.TextureCaches;
using PeldaRel.UI;

namespace PeldaRel.BuildBoard
{
	public class BuildBoardController : SceneObjectBehaviour
	{
		/// <summary>
		/// Per-stage video players keyed by StageUID, filled by RenewTimelineData and
		/// GetReadyVideoAssets; Seek, QuitCurrent and on_add_new_stage look stages up here.
		/// </summary>
		private Dictionary<string, BuildBoardControllerVideo> videoCaches = new Dictionary<string, BuildBoardControllerVideo>();

		private PeldaRel.Datas.BuildBoard board = new PeldaRel.Datas.BuildBoard();

		public Vector2 OriginalSize => originalSize;

		public PeldaRel.Datas.BuildBoard Board => board;

		public PeldaRel.Datas.BuildBoardData TimelineData => timelineData;

		/// <summary>
		/// Stage now shown on the panel; when it is null, OnRenewStage puts defaultTexture back.
		/// </summary>
		private BoardStage m_current;

		[SerializeField]
		private BoardStage currentPlaying => m_current;

		/// <summary>
		/// Written by seekStage as a side effect: the index of the stage it returned, or the stage
		/// count when none matched. Seek reads it to get the stage's start time.
		/// </summary>
		private int seekIndex;

		private Evravel.AnimizRest.AnimizAssetInfo originAsset;

		private BuildBoardData timelineData;

		private BuildBoardVideo videoController;

		private Material targetMaterial;

		private Texture defaultTexture;

		private Vector2 originalSize;

		/// <summary>
		/// Width and height reduced by their greatest common divisor, so a 1920x1080 texture gives
		/// 16 and 9.
		/// </summary>
		private int widRatio;

		private int heiRatio;

		private Property_Float beginTime;

		private Property_Function addMediaToCurrent;

		private Property_Function runtimeClamp;

		private Transform targetObject;

		internal TimelineBuildBoard bindTimeline;

		public override void Prepare()
		{
			foreach (KeyValuePair<string, BuildBoardControllerVideo> videoCache in videoCaches)
			{
				videoCache.Value.Prepare();
			}
		}

		public override void QuitPlay()
		{
			videoController.Pause();
		}

		public override void Seek(float time)
		{
			if (board != null)
			{
				// Quitting and re-applying happen only when the stage under time changes; seeking
				// within the same stage keeps its state and only re-syncs the video below.
				BoardStage boardStage = seekStage(time);
				if (boardStage != currentPlaying)
				{
					if (currentPlaying != null && currentPlaying != boardStage)
					{
						QuitCurrent();
					}
					m_current = boardStage;
					OnRenewStage();
				}
			}
			PlayerState currentState = Player.CurrentState;
			if (currentPlaying != null)
			{
				BoardGraphicType type = currentPlaying.Media.Type;
				if (type == BoardGraphicType.Video)
				{
					// Time inside the stage, measured from the start that board reports for
					// seekIndex, which seekStage has just set.
					float playingTime = time - board.BeginTimeOf(seekIndex);
					string stageUID = currentPlaying.StageUID;
					if (videoCaches.ContainsKey(stageUID))
					{
						videoController.Play(videoCaches[stageUID], playingTime, currentState);
					}
					else
					{
						EvravelDebug.TipsError("Missing VideoCache : " + stageUID);
					}
				}
				// Reapplied after the video call so the material uses the texture, tiling and
				// offset the media holds at this moment.
				ResetTexture();
			}
		}

		/// <summary>
		/// Ends the current stage before another is shown: a video stage's player is stopped only
		/// while the player state is Playing, image stages need nothing, and m_current is cleared
		/// either way.
		/// </summary>
		private void QuitCurrent()
		{
			PlayerState currentState = Player.CurrentState;
			switch (currentPlaying.Media.Type)
			{
			case BoardGraphicType.Video:
			{
				if (currentState == PlayerState.Playing)
				{
					string stageUID = currentPlaying.StageUID;
					videoController.Stop(videoCaches[stageUID]);
				}
				break;
			}
			case BoardGraphicType.Image:
				break;
			}
			m_current = null;
		}

		internal override VisionFile GetConfigFile()
		{
			// Names the json file after the board's ObjectID.
			PeldaRel.Assets.Core.PeldaRel.Module.BuildBoard.Datas.BuildBoardFile configFile = new PeldaRel.Assets.Core.PeldaRel.Module.BuildBoard.Datas.BuildBoardFile
			{
				Name = $"boarddata_{timelineData.ObjectID}.json"
			};
			configFile.SetBuildBoardData(timelineData);
			return configFile;
		}

		protected override void onMarkAsDetroyed()
		{
			PeldaRelEditor.Editor.BuildBoard.MarkDestroy(this, isDestroy: true);
		}

		protected override void onMarkAsRestore()
		{
			PeldaRelEditor.Editor.BuildBoard.MarkDestroy(this, isDestroy: false);
		}

		public override void OnSelected()
		{
			base.OnSelected();
			PeldaRelEditor.Editor.BuildBoard.EnableFloatingPanel(this);
		}

		public override void OnSaveFlush()
		{
			// Copies runtime state back into timelineData before a save; the size is truncated to
			// whole pixels and the transform is read from this object.
			timelineData.name = base.name;
			timelineData.Width = (int)originalSize.x;
			timelineData.Height = (int)originalSize.y;
			timelineData.AcceptRatio = new Vector2(widRatio, heiRatio);
			timelineData.transform.ReadFromTransform(base.transform);
			timelineData.Board = board;
			EvravelDebug.TipsError("检测白板保存的项目");
		}

		protected override IProperty[] GetProperties()
		{
			EnsureProperties();
			float end = TimelineData.end;
			List<IProperty> list = new List<IProperty>();
			list.Add(NameField);
			list.Add(beginTime);
			// The clamp action is offered only when the board ends past the project's capture
			// length.
			if (end > Player.CaptureMaxLength)
			{
				list.Add(new Property_Text($"检测到当前结束：{end:F1}秒,可自适应"));
				list.Add(runtimeClamp);
			}
			list.Add(addMediaToCurrent);
			list.Add(PositionField);
			list.Add(RotationField);
			list.Add(ScaleField);
			return list.ToArray();
		}

		protected override void EnsureProperties()
		{
			base.EnsureProperties();
			// Properties and the listener are created once; the value below is refreshed on every
			// call so the panel shows the current start time.
			if (beginTime == null)
			{
				beginTime = new Property_Float("开始延时时间", board.StartTime);
				addMediaToCurrent = new Property_Function("添加媒体", addMediaToCurrentBoard);
				runtimeClamp = new Property_Function("增加到合适工程时间", runtimeClampBoard);
				beginTime.onValueChagned.AddListener(onSetBoardBeginTime);
			}
			beginTime.Value = Board.StartTime;
		}

		private void runtimeClampBoard()
		{
			// Rounds the end to the nearest whole second and adds two: an end of 12.3 gives
			// (int)12.8 = 12, so 14.
			Player.CaptureMaxLength = (int)(TimelineData.end + 0.5f) + 2;
			PeldaRelEditor.Editor.PropertiesDrawer.RefreshPanel();
		}

		protected override void m_Init()
		{
			// Order matters: the first step sets targetMaterial, the second reads its texture for
			// originalSize and the ratio, and timelineData below is built with that ratio.
			Program.SafeRun(tryToLoadDefaultMaterialConfigs, "安全运行的时候发生了错误");
			Program.SafeRun(tryProcessMaterialInfomations, "安全运行的时候发生了错误");
			Program.SafeRun(tryEnsureColliders, "安全运行的时候发生了错误");
			videoController = new BuildBoardVideo();
			timelineData = new BuildBoardData(board);
			timelineData.AcceptRatio = new Vector2(widRatio, heiRatio);
		}

		public void SetRelativeFile(string path)
		{
			if (timelineData == null)
			{
				EvravelDebug.LogError("白板组件未实例化完成, 这是一个错误的操作");
				return;
			}
			// The first out value of tryGetResource is kept as the board's gameobject_md5.
			AssetDatabase.CurrentScene.tryGetResource(path, out var bundleMD, out var _);
			timelineData.gameobject_md5 = bundleMD;
		}

		public int GetStageCount()
		{
			return board.Stages.Count;
		}

		public void SetOriginAsset(Evravel.AnimizRest.AnimizAssetInfo info)
		{
			originAsset = info;
			base.name = originAsset.name;
		}

		public void RenewTimelineData(BuildBoardData dat)
		{
			base.name = dat.name;
			originalSize = new Vector2(dat.Width, dat.Height);
			widRatio = (int)dat.AcceptRatio.x;
			heiRatio = (int)dat.AcceptRatio.y;
			board = dat.Board;
			timelineData = dat;
			EvravelDebug.TipsWarning("需要确保内容加载完毕之后, 其自身是可用的.例如贴图缓存之类的内容");
			bindTimeline.setController(this);
			// Loops over a copy, so the loop is not affected by changes to board.Stages.
			List<BoardStage> stages = new List<BoardStage>(dat.Board.Stages);
			int count = stages.Count;
			for (int i = 0; i < count; i++)
			{
				BoardStage boardStage = stages[i];
				// The video controller is cached before on_add_new_stage runs, because that method
				// looks it up by StageUID to rewind it.
				if (boardStage.Media.Type == BoardGraphicType.Video)
				{
					BuildBoardControllerVideo controller = MediaCenter.CreateVideoPlayController(this, boardStage);
					videoCaches.AddOrCover(boardStage.StageUID, controller);
				}
				on_add_new_stage(boardStage);
			}
		}

		public BoardStage Get(int index)
		{
			return board.Stages[index];
		}

		public void AutoTestDuration()
		{
			// Board end is start time plus total duration. When it passes the capture length the
			// user is asked, and a yes applies the same rounding as runtimeClampBoard.
			float boardEnd = board.StartTime;
			boardEnd += board.Duration;
			if (boardEnd > Player.CaptureMaxLength)
			{
				GlobalCanvas.MessageBoxYesNo($"检测到结束在:{boardEnd:F1}秒 , 是否增加工程时长", delegate(bool re)
				{
					if (re)
					{
						Player.CaptureMaxLength = (int)(boardEnd + 0.5f) + 2;
						PeldaRelEditor.Editor.PropertiesDrawer.RefreshPanel();
					}
					else
					{
						EvravelDebug.Tips("用户不增加工程时长");
					}
				}, "确认?");
			}
		}

		internal void InsertStageAt(BoardStage stage, int index)
		{
			// An index at or past the end becomes an append and a negative one becomes 0, so 5 on
			// a 3-stage board appends and -2 inserts first.
			if (index >= board.Stages.Count)
			{
				InsertStage(stage);
				return;
			}
			if (index < 0)
			{
				index = 0;
			}
			EvravelDebug.LogError("指定位置插入stage");
			switch (stage.Media.Type)
			{
			case BoardGraphicType.Unknown:
				GlobalCanvas.MessageBox("未知的媒体内容,这是个致命错误, 插入失败");
				break;
			case BoardGraphicType.Image:
				// Image stages are inserted through a history record that carries stage and
				// position, and Redo applies it at once.
				PeldaRelEditor.Editor.History.CreateRecord_AUTO<InsertArgs, bool>(new InsertArgs
				{
					stage = stage,
					position = index
				}, value: true, lazy: false, __do_insert_or_remove_stage).Redo();
				break;
			case BoardGraphicType.Video:
				// Video stages are handed, with the index, to a coroutine from the media center
				// instead of being inserted here.
				StartCoroutine(PeldaRelEditor.Editor.MediaCenter.PrepareVideoStageBeforeAddit(this, stage, index));
				break;
			}
			timelineData.Refresh();
		}

		internal void InsertStage(BoardStage stage)
		{
			switch (stage.Media.Type)
			{
			case BoardGraphicType.Unknown:
				GlobalCanvas.MessageBox("未知的媒体内容,这是个致命错误, 插入失败");
				break;
			case BoardGraphicType.Image:
				PeldaRelEditor.Editor.History.CreateRecord_AUTO(stage, value: true, lazy: false, __do_add_or_remove_stage).Redo();
				break;
			case BoardGraphicType.Video:
				// The index passed is 999; GetReadyVideoAssets appends for any index at or past
				// the stage count.
				StartCoroutine(PeldaRelEditor.Editor.MediaCenter.PrepareVideoStageBeforeAddit(this, stage, 999));
				break;
			}
		}

		internal void DeleteStage(BoardStage stage)
		{
			// Removal is a history record with value false; Redo performs it right away.
			PeldaRelEditor.Editor.History.CreateRecord_AUTO(stage, value: false, lazy: true, __do_add_or_remove_stage).Redo();
		}

		/// <summary>
		/// History delegate: true appends the stage and prepares its media, false removes it by
		/// reference. Both paths refresh timelineData and notify the board.
		/// </summary>
		private bool __do_add_or_remove_stage(BoardStage stage, bool add)
		{
			if (add)
			{
				board.Stages.Add(stage);
				on_add_new_stage(stage);
			}
			else
			{
				board.Stages.Remove(stage);
			}
			timelineData.Refresh();
			EvravelDebug.Tips(((add ? "添加" : "移除") ?? "") + " Stage:" + stage.StageUID);
			board.onEditStages();
			return true;
		}

		private bool __do_insert_or_remove_stage(InsertArgs insert, bool add)
		{
			if (add)
			{
				board.Stages.Insert(insert.position, insert.stage);
				on_add_new_stage(insert.stage);
			}
			else
			{
				// Removal is by position, so it relies on the stage still sitting at the index it
				// was inserted at.
				board.Stages.RemoveAt(insert.position);
			}
			timelineData.Refresh();
			EvravelDebug.Tips(((add ? "添加" : "移除") ?? "") + " Stage:" + insert.stage.StageUID + $" , 在位置:{insert.position}");
			board.onEditStages();
			return true;
		}

		private void on_add_new_stage(BoardStage stage)
		{
			// Image media is built at the board's own pixel size.
			if (stage.Media is BoardImage boardImage)
			{
				boardImage.Create((int)originalSize.x, (int)originalSize.y);
				return;
			}
			if (stage.Media is BoardVideo videoStage)
			{
				// Where over the dictionary yields a default pair with a null Value when no key
				// matches, so the null check covers video stages without a cached player.
				BuildBoardControllerVideo controller = videoCaches.Where(entry => entry.Key == videoStage.StageUID).FirstOrDefault().Value;
				if (controller != null)
				{
					controller.OnCreateNew();
				}
			}
		}

		public void GetReadyVideoAssets(BoardStage videoStage, BuildBoardControllerVideo controller, int index)
		{
			// A duplicate StageUID is only reported; the new controller then replaces the cached
			// one.
			if (videoCaches.ContainsKey(videoStage.StageUID))
			{
				GlobalCanvas.Message("重复的视频元素:" + videoStage.StageUID, MessageType.Error);
			}
			videoCaches.AddOrCover(videoStage.StageUID, controller);
			// Same choice as InsertStageAt: an index past the end appends, otherwise the stage is
			// inserted at index through an undoable record.
			if (index >= board.Stages.Count)
			{
				PeldaRelEditor.Editor.History.CreateRecord_AUTO(videoStage, value: true, lazy: false, __do_add_or_remove_stage).Redo();
			}
			else
			{
				PeldaRelEditor.Editor.History.CreateRecord_AUTO(new InsertArgs
				{
					stage = videoStage,
					position = index
				}, value: true, lazy: false, __do_insert_or_remove_stage).Redo();
			}
		}

		private void addMediaToCurrentBoard()
		{
			// This board's editor is activated first so InsertMediaFileToCurrent adds to this
			// board.
			if (PeldaRelEditor.Editor.BuildBoardEditor.Current != this)
			{
				PeldaRelEditor.Editor.BuildBoard.ActiveEditor(this);
			}
			BuildBoardEditorUI.OpenAddMediasToBuildBoard(PeldaRelEditor.Editor.BuildBoardEditor.InsertMediaFileToCurrent);
		}

		private void onSetBoardBeginTime(float time)
		{
			board.StartTime = time;
			// Refresh keeps timelineData in step with the new start time.
			timelineData.Refresh();
		}

		private void ResetTexture()
		{
			if (currentPlaying != null)
			{
				BoardGraphic media = currentPlaying.Media;
				targetMaterial.mainTextureScale = currentPlaying.Media.Tilling;
				targetMaterial.mainTextureOffset = currentPlaying.Media.Offset;
				targetMaterial.mainTexture = media.texture;
			}
		}

		private void OnRenewStage()
		{
			if (currentPlaying != null)
			{
				BoardGraphic media = currentPlaying.Media;
				// Image media is recreated at board size each time its stage becomes current;
				// after the switch, every media type gets its texture, tiling and offset applied.
				switch (media.Type)
				{
				case BoardGraphicType.Image:
				{
					BoardImage image = currentPlaying.Media as BoardImage;
					int width = (int)originalSize.x;
					int height = (int)originalSize.y;
					image.Create(width, height);
					break;
				}
				}
				targetMaterial.mainTextureScale = currentPlaying.Media.Tilling;
				targetMaterial.mainTextureOffset = currentPlaying.Media.Offset;
				targetMaterial.mainTexture = media.texture;
			}
			else
			{
				// With no stage under the time, the panel's original texture is restored.
				targetMaterial.mainTexture = defaultTexture;
			}
		}

		private BoardStage seekStage(float time)
		{
			if (board?.Stages == null)
			{
				return null;
			}
			int count = board.Stages.Count;
			// Walks the stages with the time left after each; the first stage whose duration
			// covers it wins. Start 2, durations 3 and 5, time 6: remaining is 4, the first stage
			// is too short, remaining drops to 1, and the second stage is returned with seekIndex
			// 1.
			float remaining = time - board.StartTime;
			for (seekIndex = 0; seekIndex < count; seekIndex++)
			{
				BoardStage boardStage = board.Stages[seekIndex];
				// Because of >=, a time exactly at a stage's end still picks that stage. A time
				// before StartTime gives a negative remaining, which picks the first stage.
				if (boardStage.Duration >= remaining)
				{
					return boardStage;
				}
				remaining -= boardStage.Duration;
			}
			// Past the last stage, or with no stages, null is returned and seekIndex equals the
			// count.
			return null;
		}

		private void tryEnsureColliders()
		{
			// A box collider is added only when no child has one. The new child is placed at world
			// origin with unit scale, sized and centred from the bounds, then registered.
			if (GetComponentsInChildren<Collider>().Length == 0)
			{
				Bounds bounds = this.CalculateBounds(0.1f);
				GameObject colliderBody = new GameObject("ColliderBody");
				colliderBody.transform.SetParent(transform);
				colliderBody.transform.position = Vector3.zero;
				colliderBody.transform.rotation = Quaternion.identity;
				colliderBody.transform.localScale = Vector3.one;
				BoxCollider boxCollider = colliderBody.AddComponent<BoxCollider>();
				boxCollider.size = bounds.size;
				boxCollider.center = bounds.center;
				SceneObjectBehaviourCastCollider.Register(base.gameObject, boxCollider);
			}
		}

		private void tryProcessMaterialInfomations()
		{
			if (targetMaterial == null)
			{
				EvravelDebug.LogError("致命错误:无法检测到可用的材质设置");
				GlobalCanvas.MessageBox("白板显示功能检测失败,无法在白板上展示内容");
				return;
			}
			Texture mainTexture = targetMaterial.mainTexture;
			// With no texture on the material, originalSize and the ratio keep their previous
			// values.
			if (mainTexture != null)
			{
				int width = mainTexture.width;
				int height = mainTexture.height;
				originalSize = new Vector2(width, height);
				int gcd = GetGCD(width, height);
				widRatio = width / gcd;
				heiRatio = height / gcd;
			}
		}

		private void tryToLoadDefaultMaterialConfigs()
		{
			try
			{
				// The first descendant named panel is used; without one, every child renderer is
				// scanned instead.
				Transform panel = FindToEnd(base.transform, "panel");
				if (panel == null)
				{
					tryFallbackMaterialsOnPanel();
					return;
				}
				targetObject = panel;
				Material[] materials = panel.GetComponent<MeshRenderer>().materials;
				// The first matching material wins, and its texture is kept as the default for
				// when no stage is shown.
				foreach (Material material in materials)
				{
					if (isPanelMaterial(material))
					{
						targetMaterial = material;
						defaultTexture = targetMaterial.mainTexture;
						break;
					}
				}
			}
			catch (Exception e)
			{
				Program.HandleException(e);
			}
		}

		private void tryFallbackMaterialsOnPanel()
		{
			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
			// Same rule as the panel path, applied to the materials of all child renderers in
			// order; targetMaterial stays null when none match.
			targetMaterial = (from r in renderers.SelectMany((MeshRenderer r) => r.materials)
				where isPanelMaterial(r)
				select r).FirstOrDefault();
			if ((bool)targetMaterial)
			{
				defaultTexture = targetMaterial.mainTexture;
			}
		}

		/// <summary>
		/// Depth-first search: the direct children of each node are checked with Transform.Find
		/// before the search descends into that node's children in order.
		/// </summary>
		private static Transform FindToEnd(Transform root, string name)
		{
			if (root == null)
			{
				return null;
			}
			Transform found = root.Find(name);
			if (found != null)
			{
				return found;
			}
			int childCount = root.childCount;
			for (int i = 0; i < childCount; i++)
			{
				found = FindToEnd(root.GetChild(i), name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Euclid's algorithm: gcd(1920, 1080) goes 1920 % 1080 = 840, 1080 % 840 = 240, 840 % 240
		/// = 120, 240 % 120 = 0, giving 120.
		/// </summary>
		private static int GetGCD(int a, int b)
		{
			while (b != 0)
			{
				int previous = b;
				b = a % b;
				a = previous;
			}
			return a;
		}

		private static bool isPanelMaterial(Material mat)
		{
			if (mat == null)
			{
				return false;
			}
			// Renderer.materials returns instances whose names carry an added (Instance) suffix,
			// so both names are accepted. Otherwise a panel_ name also passes if its shader name
			// contains texture in any case.
			if (!string.Equals(mat.name, "panel_material (Instance)") && !string.Equals(mat.name, "panel_material"))
			{
				if (mat.name.StartsWith("panel_") && mat.shader.name.ToLower().Contains("texture"))
				{
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Payload for insert records: keeping the position lets the removal path take out the same
		/// index.
		/// </summary>
		private struct InsertArgs
		{
			public BoardStage stage;

			public int position;
		}
	}
}
