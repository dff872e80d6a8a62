/*
 * Builds the editor's top menu bar as MenuItem entries, each holding groups of MenuLi items whose
 * callbacks forward to editor modules. The constructor assembles the file, edit and help menus
 * once and caches them in an array that GetMenu hands out. In debug runs it also adds a test menu
 * and, by reflection, one menu per group of static methods marked with DebugMenuAttribute. Most
 * handlers return early unless PeldaRelEditor.isEditorReady is set, then run their target through
 * Program.SafeRun together with a message for the failure case.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QualaDex.Core;
using QualaDex.Menu;
using Sirenix.Utilities;
using PeldaRel.Common;

namespace PeldaRel.UI
{
	/// <summary>
	/// The menu set is fixed once the constructor finishes, because menus is copied from a local
	/// list, so later additions to extendMenus never reach GetMenu.
	/// </summary>
	public class EditorMenu : IMenuProvider
	{
		/// <summary>
		/// Cached top-level array, built once in the constructor and returned as-is by GetMenu.
		/// </summary>
		MenuItem[] menus;
		/// <summary>
		/// Filled only by InitDebugMenu; the field initializer runs before the constructor body, so
		/// the list already exists when InitDebugMenu adds to it.
		/// </summary>
		public List<MenuItem> extendMenus = new List<MenuItem>();

		public EditorMenu()
		{
			List<MenuItem> menus = new List<MenuItem> {
				new MenuItem(){ name="文件", Menu=GetFileMenus()},
				new MenuItem(){ name="编辑", Menu=GetEditMenus()},
				new MenuItem(){ name="帮助", Menu=GetHelpMenus()},
			};
			// Outside debug runs neither the test menu nor the reflected menus are built. The
			// resulting order is file, edit, help, test, then the reflected groups in the order
			// funcmap enumerated them.
			if (Program.IsDebug)
			{
				InitDebugMenu();
				menus.Add(new MenuItem() { name = "测试", Menu = GetDebugMenus() });
				if (extendMenus != null && extendMenus.Count > 0)
					menus.AddRange(extendMenus);
			}
			this.menus = menus.ToArray();
		}

		void InitDebugMenu()
		{
			#region 调试菜单初始化
			// Only the executing assembly is scanned, so attributed methods in other assemblies
			// never show up.
			Type[] types = Assembly.GetExecutingAssembly().GetTypes();
			// Static methods of any visibility qualify, because both Public and NonPublic are
			// requested.
			var methods = types.SelectMany(classType => classType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
							   .Where(method => method.IsStatic && method.GetAttributes<DebugMenuAttribute>().Count() > 0);
			EvravelDebug.Tips("Constructing custom debug menu");
			var funcmap = new Dictionary<string, List<MenuLi>>();
			string defaultKey = "调试";
			// The default group is always present, so a debug run always gets this menu, even when
			// no method carries the attribute.
			funcmap.Add(defaultKey, new List<MenuLi>());
			foreach (var method in methods)
			{
				// If a method carries several DebugMenuAttribute instances, only the first
				// supplies the menu name.
				var attr = method.GetAttributes<DebugMenuAttribute>().FirstOrDefault();
				if(attr != null){
					// Example: "Tools\Scene/Reset" becomes "Tools/Scene/Reset", giving group
					// "Tools" and item "Scene/Reset", which becomes "Scene-Reset". A plain
					// "Reload" stays in the default group as "Reload".
					string key = attr.MenuName.Replace('\\', '/');
					string function = defaultKey;
					if (key.Contains("/"))
					{
						function = key.Substring(0, key.IndexOf('/'));
						key = key.Substring(key.IndexOf('/') + 1);
					}
					// Only the first slash separates group from item; any deeper levels are
					// flattened into the item name with dashes rather than nested.
					if (key.Contains("/"))
						key = key.Replace('/', '-');
					// The delegate captures this iteration's method, and each foreach iteration
					// has its own variable, so every entry invokes its own method with no target
					// and no arguments.
					Action caller = delegate ()
					{
						method.Invoke(null, null);
					};
					// The SafeRun label joins the attribute's raw name and the method name, so a
					// failing entry can be told apart from others with the same display text.
					MenuCallback call = delegate ()
					{
						Program.SafeRun(caller, "_DEBUG_FAILED_" + attr.MenuName + "_" + method.Name);
					};
					var li = new MenuLi() { name = key, menuEvent = call };
					// Items with the same name in one group are not merged; each becomes its own
					// entry.
					if (!funcmap.ContainsKey(function))
						funcmap.Add(function, new List<MenuLi>());
					funcmap[function].Add(li);
				}
			}
			foreach (var item in funcmap)
			{
				// Each group becomes its own top-level MenuItem whose items form a single inner
				// array.
				extendMenus.Add(new MenuItem() { name=item.Key,Menu=new MenuLi[][]{item.Value.ToArray()} });
			}
			#endregion
		}
		

		/// <summary>
		/// Each inner array is one group of items; these entries reuse the handlers defined further
		/// down.
		/// </summary>
		MenuLi[][] GetDebugMenus()
		{
			return new MenuLi[][]
			{
				new MenuLi[]{
					new MenuLi(){ name="测试-导入地图" ,menuEvent= CallEditorImportVScene },
					new MenuLi(){ name="测试-导入角色" ,menuEvent= CallEditorImportRole },
					new MenuLi(){ name="测试-导入白板" ,menuEvent= CallEditorImportBuildBoard },
					new MenuLi(){ name="测试-不能导入的项目加载测试" ,menuEvent= Debug_TryloadErrorFilesFromErrorLoadingFolder }
				},
				new MenuLi[]{
					new MenuLi(){ name="测试-重设帧率-自动" ,menuEvent= SetFPS_AUTO },
					new MenuLi(){ name="测试-重设帧率-120" ,menuEvent= SetFPS_120 },
					new MenuLi(){ name="测试-重设帧率-60" ,menuEvent= SetFPS_60 },
					new MenuLi(){ name="测试-重设帧率-30" ,menuEvent= SetFPS_30 },
					new MenuLi(){ name="测试-重设帧率-15" ,menuEvent= SetFPS_15 }
				},
				new MenuLi[]{
					new MenuLi(){ name="测试-输出音频" ,menuEvent= ExportProjectAudio  }
				}
			};
		}

		MenuLi[][] GetEditMenus()
		{
			return new MenuLi[][]
			{
				new MenuLi[]{
					new MenuLi(){ name="撤销" ,menuEvent= sendUndoCmd},
					new MenuLi(){ name="重做" ,menuEvent= sendRedoCmd},
					new MenuLi(){ name="剪切" ,menuEvent= sendCutCmd},
					new MenuLi(){ name="黏贴" ,menuEvent= sendPasteCmd}
				},
				new MenuLi[]{
					new MenuLi(){ name="创建镜头" ,menuEvent= sendTouchCamera},
					new MenuLi(){ name="创建文本转语音" ,menuEvent= sendTouchTTS},
					new MenuLi(){ name="编辑字幕" ,menuEvent= sendTouchSubtitle},
					new MenuLi(){ name="编辑背景音乐" ,menuEvent= sendTouchBGM}
				},
				new MenuLi[]{
					new MenuLi(){ name="编辑场景" ,menuEvent= sendGotoSceneEditor},
					new MenuLi(){ name="编辑动画与脚本" ,menuEvent= sendGotoStageEditor},
					new MenuLi(){ name="编辑镜头" ,menuEvent= sendGotoCameraEditor},
					new MenuLi(){ name="输出" ,menuEvent= sendGotoExportPage}
				},
				new MenuLi[]{
					new MenuLi(){ name="聚焦到选中对象" ,menuEvent= snedFocus},
					new MenuLi(){ name="聚焦场景" ,menuEvent= sendFocusScene}
				}
			};
		}

		MenuLi[][] GetHelpMenus()
		{
			return new MenuLi[][]
			{
				new MenuLi[]{
					new MenuLi(){ name="查看帮助" ,menuEvent= sendOpenHelp},
					new MenuLi(){ name="查看教程" ,menuEvent= openTutorial},
					new MenuLi(){ name="反馈问题与意见" ,menuEvent=  openFeedBack }
				},
				new MenuLi[]{
					new MenuLi(){ name="编辑器-全速运行" ,menuEvent= SetEditorFullSpeedRunning },
					new MenuLi(){ name="编辑器-均衡模式" ,menuEvent= SetEditorBlancMode },
					new MenuLi(){ name="编辑器-节能模式" ,menuEvent= SetEditorLowpowerMode },
				},
				new MenuLi[]{
					new MenuLi(){ name="检查更新",menuEvent= checkUpgrade},
					new MenuLi(){ name="购买增值服务" ,menuEvent= openPurchase},
					new MenuLi(){ name="系统信息" ,menuEvent= openSysInfoPage},
					new MenuLi(){ name="关于万彩3D" ,menuEvent= openAboutPage}
				}
			};
		}
		MenuLi[][] GetFileMenus()
		{
			return new MenuLi[][]
			{
				new MenuLi[]{
						new MenuLi(){ name="新建项目" ,menuEvent= sendCreateNewCmd},
						new MenuLi(){ name="打开项目" ,menuEvent= openNewCmd},
						new MenuLi(){ name="保存项目" ,menuEvent= sendSaveCmd},
						new MenuLi(){ name="另存为..." ,menuEvent= sendSaveAsNewCmd}
					},
					new MenuLi[]{
						new MenuLi(){ name="导入音频 - MP3" ,menuEvent= CallEditorImportMp3},
						new MenuLi(){ name="导入模型 - FBX" ,menuEvent= CallEditorImportFbx},
						new MenuLi(){ name="导入VMap场景" ,menuEvent= CallEditorImportVmap},
						new MenuLi(){ name="导出Vmap场景" ,menuEvent= CallEditorExportVmap}
					},
					new MenuLi[]{
						new MenuLi(){ name="返回主页" ,menuEvent= SendBackHomeCmd},
						new MenuLi(){ name="退出程序" ,menuEvent= SendQuitProgramCmd},
					}
			};
		}
		/// <summary>
		/// Returns the cached array itself, so every caller shares the same instance.
		/// </summary>
		public MenuItem[] GetMenu() => menus;



		internal static EditorMenu Create()
		{
			return new EditorMenu();
		}


		/// <summary>
		/// Pattern used by most handlers below: do nothing until the editor is ready, then hand the
		/// call to SafeRun. Here the string "NewBlankProject" is the argument passed to App.Invoke.
		/// </summary>
		void sendCreateNewCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(AM3D.program.App.Invoke, "NewBlankProject", "安全运行的时候发生了错误"); }
		void SendQuitProgramCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(AM3D.program.ForceQuit, false, "安全运行的时候发生了错误"); }
		void SendBackHomeCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.TryGoHome, "安全运行的时候发生了错误"); }
		void CallEditorExportVmap() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.StageEditor.ExportVMapFromFile, "导出VMap场景失败"); }
		void CallEditorImportVmap() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.StageEditor.ImportVMapFromFile, "导入VMap场景失败"); }
		void openNewCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(AM3D.program.App.Invoke, "BrowserAndOpenProject", "安全运行的时候发生了错误"); }
		void sendSaveAsNewCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.SaveAndLoad.SaveAsNew, "安全运行的时候发生了错误"); }
		void sendSaveCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.SaveAndLoad.Save, "安全运行的时候发生了错误"); }
		void CallEditorImportMp3() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.AudioModule.ImportAudioFromFile, "安全运行的时候发生了错误"); }
		/// <summary>
		/// Unlike its neighbours, this import is called directly rather than through SafeRun.
		/// </summary>
		void CallEditorImportFbx() { if (!PeldaRelEditor.isEditorReady) return; PeldaRelEditor.Editor.SceneRoot.ImportFbxFromFile(); }
		void sendFocusScene() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(FocusScene, "安全运行的时候发生了错误"); }
		/// <summary>
		/// Uses the scene root object, not the current selection, as the view tool's focus target.
		/// </summary>
		void FocusScene()
		{
			ExposeToEditor expose = PeldaRelEditor.Editor.SceneRoot.GetSceneRootObject();
			ViewTool_UserKeys.SetFocusTarget(expose);
			ViewTool_UserKeys.SetFocusTarget(expose);
		}
		void snedFocus() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(ViewTool_UserKeys.SendFocus, "安全运行的时候发生了错误"); }
		/// <summary>
		/// The indices 0 to 3 passed to ActiveEditor follow the same order as the third group of
		/// the edit menu.
		/// </summary>
		void sendGotoExportPage() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.NavigationBar.editorNavigator.editorNavigatorUI.ActiveEditor, 3, "安全运行的时候发生了错误"); }	//切换到输出界面
		void sendGotoCameraEditor() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.NavigationBar.editorNavigator.editorNavigatorUI.ActiveEditor, 2, "安全运行的时候发生了错误"); }	//切换到镜头界面
		void sendGotoStageEditor() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.NavigationBar.editorNavigator.editorNavigatorUI.ActiveEditor, 1, "安全运行的时候发生了错误"); }	//切换到动画界面
		void sendGotoSceneEditor() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.NavigationBar.editorNavigator.editorNavigatorUI.ActiveEditor, 0, "安全运行的时候发生了错误"); }	//切换到场景界面
		/// <summary>
		/// Switches to the stage editor first, then leaves selecting the audio tab to a coroutine
		/// started through CoroutineProcessor.
		/// </summary>
		void sendTouchBGM() { if (!PeldaRelEditor.isEditorReady) return; sendGotoStageEditor(); CoroutineProcessor.Begin(SwitchToBGM(), "切换到音频资源面板"); }
		IEnumerator SwitchToBGM()
		{
			// WaitForSeconds counts scaled game time, so the toggle is read 0.2 seconds after the
			// editor switch instead of in the same frame.
			yield return new UnityEngine.WaitForSeconds(0.2f);
			var select = PeldaRelEditor.Editor.UI.ResourcePanel.Selector;
			// The "音频" key must exist in addedToggles; that toggle is what SetActived receives.
			Program.SafeRun(select.toggleGroupUI.SetActived, select.addedToggles["音频"].ToggleCom, "安全运行的时候发生了错误");
			yield break;
		}
		void sendTouchSubtitle() { if (!PeldaRelEditor.isEditorReady) return;Program.SafeRun(GlobalCanvas.Singleton.OpenSubtitlesWindow, "安全运行的时候发生了错误"); }
		void sendTouchTTS() { if (!PeldaRelEditor.isEditorReady) return;Program.SafeRun(GlobalCanvas.Singleton.OpenTTSWindow, "安全运行的时候发生了错误"); }
		/// <summary>
		/// The stage editor (index 1) is activated before the shot is created.
		/// </summary>
		void sendTouchCamera()
        {
			if (!PeldaRelEditor.isEditorReady) return;
			sendGotoStageEditor();
			Program.SafeRun(CreateShot, "安全运行的时候发生了错误");
		}
		/// <summary>
		/// Stores the editor camera's current position and rotation as a Flash frame at the time
		/// under the playback pointer, with a fixed notice label.
		/// </summary>
		void CreateShot()
        {
			float time = Player.PointerRepresentTime;
			var view = PeldaRelEditor.Editor.CameraModule.EditorCamera;
			CameraFrame frame = new CameraFrame { time = time, type = global::CameraFlag.Flash, notice = "闪现节点" };
			frame.position = view.transform.position;
			frame.rotation = view.transform.rotation;
			PeldaRelEditor.Editor.CameraModule.Add(frame);
		}
		/// <summary>
		/// Both paste and cut log their label after SafeRun returns; cut is carried out through
		/// SendDelete.
		/// </summary>
		void sendPasteCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.SendPaste, "安全运行的时候发生了错误"); EvravelDebug.Log("粘贴"); }
		void sendCutCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.SendDelete, "安全运行的时候发生了错误"); EvravelDebug.Log("剪切"); }
		void sendRedoCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.History.Redo, "安全运行的时候发生了错误"); }
		void sendUndoCmd() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.History.Undo, "安全运行的时候发生了错误"); }
		void openSysInfoPage() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(GlobalCanvas.Singleton.OpenSysInfoWindow, "安全运行的时候发生了错误"); }
		void openAboutPage() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(GlobalCanvas.Singleton.OpenAboutWindow, "安全运行的时候发生了错误"); }
		void openPurchase() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(UnityEngine.Application.OpenURL, "https://www.vendor.example/animationmaster3d/buy", "安全运行的时候发生了错误"); }
		void checkUpgrade() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(GlobalCanvas.Singleton.OpenUpdateWindow, "安全运行的时候发生了错误"); }
		void openFeedBack() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(AM3D.program.App.Invoke, "HomeTitleFeedback", "安全运行的时候发生了错误"); }
		void openTutorial() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(UnityEngine.Application.OpenURL, "https://www.vendor.example/animationmaster3d/kb/topic-1.html", "安全运行的时候发生了错误"); }
		/// <summary>
		/// The readiness check happens inside openTutorial.
		/// </summary>
		void sendOpenHelp() { openTutorial(); }

		/// <summary>
		/// The three mode setters skip the readiness check, so they act even before the editor is
		/// ready.
		/// </summary>
		void SetEditorFullSpeedRunning() { Program.SafeRun(SoftwareModeMgr.Instance.FullFPS, "安全运行的时候发生了错误"); }
		void SetEditorBlancMode() { Program.SafeRun(SoftwareModeMgr.Instance.AUTOFPS, "安全运行的时候发生了错误"); }
		void SetEditorLowpowerMode() { Program.SafeRun(SoftwareModeMgr.Instance.HalfFPS, "安全运行的时候发生了错误"); }

		/// <summary>
		/// Example: a deltaTime of 0.0125 gives 80 fps. With no target set (targetFrameRate of 0 or
		/// below), 80 falls to 60. With a target of 120, 90 is more than 80, so the target drops to
		/// 60. With a target of 60, 45 is not more than 80, so nothing changes.
		/// </summary>
		void SetFPS_AUTO()
		{
			float fps = 1 / UnityEngine.Time.deltaTime;
			// The cap is reset only when no target is set, or when the measured rate falls below
			// three quarters of the current target.
			if (UnityEngine.Application.targetFrameRate <= 0 || UnityEngine.Application.targetFrameRate * 0.75f > fps)
			{
				// The rate snaps down to the next of 120, 60, 30 or 15; exactly 120 lands on 60,
				// and anything at 30 or below lands on 15.
				if (fps > 120)
					fps = 120;
				else if (fps > 60)
					fps = 60;
				else if (fps > 30)
					fps = 30;
				else
					fps = 15;
				UnityEngine.Application.targetFrameRate = (int)fps; 
			}
		}
		/// <summary>
		/// The fixed-rate setters write targetFrameRate directly, without SafeRun or a readiness
		/// check.
		/// </summary>
		void SetFPS_120() { UnityEngine.Application.targetFrameRate = 120; }
		void SetFPS_60() { UnityEngine.Application.targetFrameRate = 60; }
		void SetFPS_30() { UnityEngine.Application.targetFrameRate = 30; }
		void SetFPS_15() { UnityEngine.Application.targetFrameRate = 15; }

		/// <summary>
		/// Public and called directly, with no readiness check or SafeRun around the export.
		/// </summary>
		public void ExportProjectAudio()
        {
			VideoOutputUtil.ExportAudio();
		}

		/// <summary>
		/// Runs without a readiness check.
		/// </summary>
		void Debug_TryloadErrorFilesFromErrorLoadingFolder() { ThreeDVmapLoader.DEBUG_TryloadErrorFilesFromErrorLoadingFolder(); }
		void CallEditorImportBuildBoard() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.BuildBoard.ImportBuildBoardFromFile, "导入失败"); }
		void CallEditorImportRole() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.RoleCenter.ImportRoleFromFile, "导入失败"); }
		void CallEditorImportVScene() { if (!PeldaRelEditor.isEditorReady) return; Program.SafeRun(PeldaRelEditor.Editor.SceneRoot.ImportSceneFromFile, "导入失败"); }
	}
}
