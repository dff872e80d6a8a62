/*
 * File and folder helpers rooted in a per-app folder under the user's Documents, a local cache for
 * previewed videos, and extension methods that map font styles and text alignment between the
 * app's own enums, Unity's and TextMeshPro's, plus rotation of a RectTransform about a point. Init
 * must run before the Download, Library and Temp paths are used, since they are built from
 * DocumentRoot. File helpers report failures through logging or message boxes and return false or
 * empty values instead of throwing. UsingVideoCache resolves its cache folder once and then either
 * returns a cached file or downloads it, moves it into the cache and reports through the callback.
 */
using System;
using System.IO;
using UnityEngine;
using PeldaRel.UI;

public partial class Storage
{
		public delegate void UsingVideoCacheCallback(bool isSuccess, string result);

		/// <summary>
		/// Set only by Init; until then it is null and the derived paths below throw when combined.
		/// </summary>
		public static string DocumentRoot;

		/// <summary>
		/// Resolved lazily on the first UsingVideoCache call and reused after that.
		/// </summary>
		private static string video_cache_folder;

		public static string Download => Path.Combine(DocumentRoot, "Download");

		public static string Library => Path.Combine(DocumentRoot, "Library");

		public static string Temp => Path.Combine(DocumentRoot, "Temp");

		/// <summary>
		/// Builds the root as Documents plus the given app name; a failure to create the folder is
		/// swallowed, so later file calls surface the problem instead.
		/// </summary>
		internal static void Init(string appNameCH)
		{
			DocumentRoot = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			DocumentRoot = Path.Combine(DocumentRoot, appNameCH);
			try
			{
				EvravelDebug.Log("Set Global storage:" + DocumentRoot);
			}
			catch
			{
				EvravelDebug.LogError("Error:" + DocumentRoot);
			}
			try
			{
				if (!Directory.Exists(DocumentRoot))
				{
					Directory.CreateDirectory(DocumentRoot);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The source is deleted only when Copy reports success, so a failed move leaves the source
		/// in place; the target is overwritten.
		/// </summary>
		public static void Move(string from, string to)
		{
			if (Copy(from, to))
			{
				File.Delete(from);
			}
			else
			{
				EvravelDebug.LogError("move file error , from " + @from + " to " + to);
			}
		}

		/// <summary>
		/// Creates the target's folder first so File.Copy does not fail on a missing directory; any
		/// exception is logged and turned into a false result.
		/// </summary>
		public static bool Copy(string from, string to, bool overwrite = true)
		{
			try
			{
				FileInfo targetInfo = new FileInfo(to);
				if (!targetInfo.Directory.Exists)
				{
					targetInfo.Directory.Create();
				}
				FileInfo sourceInfo = new FileInfo(from);
				if (!sourceInfo.Directory.Exists)
				{
					sourceInfo.Directory.Create();
				}
				File.Copy(from, to, overwrite);
				return true;
			}
			catch (Exception ex)
			{
				EvravelDebug.LogError("Copy File Error,\n" + @from + " to " + to + " " + overwrite);
				Program.HandleException(ex);
				EvravelDebug.TipsError(ex.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Blank names and missing folders are ignored; the clearing itself runs through
		/// Program.SafeRun with an error message, so a locked file does not propagate an exception.
		/// </summary>
		public static void SafeClearFolder(string folderName)
		{
			if (!string.IsNullOrWhiteSpace(folderName))
			{
				DirectoryInfo folder = new DirectoryInfo(folderName);
				if (!folder.Exists)
				{
					return;
				}
				Program.SafeRun(ClearFolder, folder, "清理文件夹时发生了错误");
			}
		}

		/// <summary>
		/// Deletes every file and subfolder inside the folder; the folder itself stays.
		/// </summary>
		static void ClearFolder(DirectoryInfo folder)
		{
			foreach (FileInfo file in folder.GetFiles())
			{
				file.Delete();
			}
			foreach (DirectoryInfo dir in folder.GetDirectories())
			{
				dir.Delete(true);
			}
		}

		/// <summary>
		/// A name with no extension gets a copy with ".mp4" appended beside it and that copy's path
		/// is returned; for example "clip" gives "clip.mp4" while "clip.webm" comes back unchanged,
		/// and blank input gives "".
		/// </summary>
		public static string EnsureVideoFile(string file)
		{
			if (string.IsNullOrWhiteSpace(file))
			{
				return "";
			}
			if (string.IsNullOrEmpty(Path.GetExtension(file)))
			{
				string mp4File = file + ".mp4";
				EvravelDebug.TipsWarning("视频不合规:" + file);
				Copy(file, mp4File);
				return mp4File;
			}
			return file;
		}

		public static bool EnsureFolderByFile(string fileName)
		{
			return EnsureFolder(Path.GetDirectoryName(fileName));
		}

		/// <summary>
		/// A file counts as usable only if it exists and holds at least one byte.
		/// </summary>
		public static bool isFileValidate(string fileName)
		{
			if (!File.Exists(fileName))
			{
				return false;
			}
			return new FileInfo(fileName).Length > 0;
		}

		/// <summary>
		/// Returns false without creating anything when a file already occupies the path, since a
		/// directory cannot be created there.
		/// </summary>
		public static bool EnsureFolder(string folderName)
		{
			if (Directory.Exists(folderName))
			{
				return true;
			}
			if (File.Exists(folderName))
			{
				return false;
			}
			try
			{
				Directory.CreateDirectory(folderName);
				return true;
			}
			catch (Exception ex)
			{
				Program.HandleException(ex);
				return false;
			}
		}

		/// <summary>
		/// On failure the user is asked whether to retry; a yes calls Delete again, so each further
		/// failure prompts again.
		/// </summary>
		internal static void Delete(string file)
		{
			try
			{
				if (File.Exists(file))
				{
					File.Delete(file);
				}
			}
			catch (Exception ex)
			{
				EvravelDebug.Exception(ex);
				GlobalCanvas.MessageBoxYesNo("清理文件失败,重试吗? 错误代码:" + ex.Message, delegate(bool yes)
				{
					if (yes)
					{
						Delete(file);
					}
				}, "确认?");
			}
		}

		/// <summary>
		/// A missing file only gets an error message; an existing but unreadable one offers to
		/// delete it so the data can be fetched again.
		/// </summary>
		internal static void OnErrorLoadFile(string file)
		{
			if (!File.Exists(file))
			{
				GlobalCanvas.MessageBox("文件加载出错", "文件不存在或者不可读, 请检测软件是否有本地访问权限");
			}
			else
			{
				GlobalCanvas.MessageBoxYesNo("文件不可读或者已经损坏,是否清理缓存,然后可以重新下载数据", delegate(bool comfirm)
				{
					if (comfirm)
					{
						Delete(file);
					}
				}, "确认?");
			}
		}

		/// <summary>
		/// The match is case-insensitive, but an appended extension is lower-cased and gets a
		/// leading dot: ("a.PNG", "png") gives "a.PNG", ("a", "PNG") gives "a.png".
		/// </summary>
		internal static string EnsureExtension(string fileName, string extension)
		{
			if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(extension))
			{
				return string.Empty;
			}
			string lowerExtension = extension.ToLower();
			if (fileName.ToLower().EndsWith(lowerExtension))
			{
				return fileName;
			}
			if (!lowerExtension.StartsWith("."))
			{
				lowerExtension = "." + lowerExtension;
			}
			return fileName + lowerExtension;
		}

		/// <summary>
		/// The folder goes under the process's current directory, not under DocumentRoot's Temp,
		/// and gets a fresh short id so each call yields a separate folder.
		/// </summary>
		public static string CreateATempFolder()
		{
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string shortId = UidGenerator.GetShortId();
			string folder = Path.Combine("Temp", shortId);
			folder = Path.Combine(Environment.CurrentDirectory, folder);
			EnsureFolder(folder);
			return folder;
		}

		/// <summary>
		/// Cache entries are keyed by the URL's last path segment only, so two URLs ending in the
		/// same file name share one cached file.
		/// </summary>
		public static void UsingVideoCache(string url, UsingVideoCacheCallback callback)
		{
			if (string.IsNullOrEmpty(video_cache_folder))
			{
				string cacheFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData\\Local\\Temp\\am3d\\video_preview");
				EnsureFolder(cacheFolder);
				video_cache_folder = cacheFolder;
			}
			string fileName = Path.GetFileName(url);
			string cachedFile = Path.Combine(video_cache_folder, fileName);
			if (File.Exists(cachedFile))
			{
				EvravelDebug.TODO("判断文件是否可用");
				// A cache hit calls back synchronously, before this method returns.
				callback(isSuccess: true, cachedFile);
			}
			else
			{
				downloadAndPlay(url, cachedFile, callback);
			}
		}

		/// <summary>
		/// Download progress is ignored; on success the downloaded file is moved into the cache
		/// path and that path, not the download result, is passed to the callback.
		/// </summary>
		private static void downloadAndPlay(string url, string preserved_file, UsingVideoCacheCallback callback)
		{
			Action<string, float> progress = delegate
			{
			};
			DownloadMgr.DownloadItsCache(url, progress, delegate (bool su, string result)
			{
				if (!su)
				{
					GlobalCanvas.Message("预览请求失败:" + result, MessageType.Error);
					EvravelDebug.TipsError("显示失败图像");
					callback(isSuccess: false, result);
				}
				else
				{
					Move(result, preserved_file);
					callback(isSuccess: true, preserved_file);
				}
			});
		}

		/// <summary>
		/// A path containing '+' is replaced by a new temp file name; the extension for the audio
		/// type is appended when missing, and the original is copied and the ref argument rewritten
		/// only when the target differs, e.g. "C:\a\song" with "mp3" becomes "C:\a\song.mp3".
		/// </summary>
		internal static void EnsureAudioFile(ref string file, AudioType type)
		{
			string targetFile = file;
			if (file.Contains("+"))
			{
				targetFile = Path.GetTempFileName();
			}
			string extension = VisionHelper.GetExtension(type);
			if (!targetFile.ToLower().EndsWith(extension))
			{
				targetFile = targetFile + "." + extension;
			}
			if (!string.Equals(file, targetFile))
			{
				Copy(file, targetFile);
				file = targetFile;
			}
		}
}

public static class ZalnefenDataHelp
{
	/// <summary>
	/// Counterclockwise 2D rotation matrix; at 90 degrees it maps (1, 0) to (0, 1).
	/// </summary>
	public class __Matrix2D
	{
		private float[,] matrix;

		public __Matrix2D(float angleRad)
		{
			matrix = new float[2, 2]
			{
				{(float) Math.Cos(angleRad), -(float) Math.Sin(angleRad)},
				{(float) Math.Sin(angleRad), (float) Math.Cos(angleRad)}
			};
		}

		public Vector2 Multiply(Vector2 vector)
		{
			float x = matrix[0, 0] * vector.x + matrix[0, 1] * vector.y;
			float y = matrix[1, 0] * vector.x + matrix[1, 1] * vector.y;
			return new Vector2(x, y);
		}

		public override string ToString()
		{
			return $"--[{matrix[0, 0]},{matrix[0, 1]}] --[{matrix[1, 0]},{matrix[1, 1]}]";
		}
	}

	/// <summary>
	/// Any value without a matching case falls back to Normal.
	/// </summary>
	public static FontStyle convertUnity(this PeldaRel.Datas.FontStyle style)
	{
		switch (style)
		{
		case PeldaRel.Datas.FontStyle.Normal:
			return FontStyle.Normal;
		case PeldaRel.Datas.FontStyle.Bold:
			return FontStyle.Bold;
		case PeldaRel.Datas.FontStyle.Italic:
			return FontStyle.Italic;
		case PeldaRel.Datas.FontStyle.BoldAndItalic:
			return FontStyle.BoldAndItalic;
		default:
			return FontStyle.Normal;
		}
	}

	public static PeldaRel.Datas.FontStyle convertUnity(this FontStyle style)
	{
		switch (style)
		{
		case FontStyle.Normal:
			return PeldaRel.Datas.FontStyle.Normal;
		case FontStyle.Bold:
			return PeldaRel.Datas.FontStyle.Bold;
		case FontStyle.Italic:
			return PeldaRel.Datas.FontStyle.Italic;
		case FontStyle.BoldAndItalic:
			return PeldaRel.Datas.FontStyle.BoldAndItalic;
		default:
			return PeldaRel.Datas.FontStyle.Normal;
		}
	}

	/// <summary>
	/// Single flags are cast by number, so the two enums must share numeric values for those
	/// members; the listed combinations map to named combined styles and any other combination
	/// becomes Normal.
	/// </summary>
	public static PeldaRel.Datas.FontStyle convertTMPro(this TMPro.FontStyles style)
	{
		switch (style)
		{
		case TMPro.FontStyles.Normal:
		case TMPro.FontStyles.Bold:
		case TMPro.FontStyles.Italic:
		case TMPro.FontStyles.Underline:
		case TMPro.FontStyles.LowerCase:
		case TMPro.FontStyles.UpperCase:
		case TMPro.FontStyles.SmallCaps:
		case TMPro.FontStyles.Strikethrough:
		case TMPro.FontStyles.Superscript:
		case TMPro.FontStyles.Subscript:
		case TMPro.FontStyles.Highlight:
			return (PeldaRel.Datas.FontStyle)style;
		case TMPro.FontStyles.Bold | TMPro.FontStyles.Italic:
			return PeldaRel.Datas.FontStyle.BoldAndItalic;
		case TMPro.FontStyles.Bold | TMPro.FontStyles.Underline:
			return PeldaRel.Datas.FontStyle.BoldAndUnderline;
		case TMPro.FontStyles.Italic | TMPro.FontStyles.Underline:
			return PeldaRel.Datas.FontStyle.ItalicAndUnderline;
		case TMPro.FontStyles.Bold | TMPro.FontStyles.Italic | TMPro.FontStyles.Underline:
			return PeldaRel.Datas.FontStyle.Bold_Italic_Underline;
		default:
			return PeldaRel.Datas.FontStyle.Normal;
		}
	}

	public static TMPro.TextAlignmentOptions Convert(this TextAlignment align)
	{
		switch (align)
		{
		case TextAlignment.Left:
			return TMPro.TextAlignmentOptions.Left;
		case TextAlignment.Center:
			return TMPro.TextAlignmentOptions.Center;
		case TextAlignment.Right:
			return TMPro.TextAlignmentOptions.Right;
		default:
			// Values other than the three listed are cast numerically.
			return (TMPro.TextAlignmentOptions)align;
		}
	}

	/// <summary>
	/// Horizontal bits Left=1 and Right=4 pick column 0 or 2, vertical bits Top=256 and Bottom=1024
	/// pick row 0 or 2, anything else is the middle; TopRight (260) gives row 0, column 2, index 2,
	/// UpperRight.
	/// </summary>
	public static TextAnchor Convert(this TMPro.TextAlignmentOptions align)
	{
		int column = 0;
		int row = 0;
		int flags = (int)align;
		column = (((flags & 1) != 0) ? 0 : (((flags & 4) != 0) ? 2 : 1));
		row = (((flags & 256) != 0) ? 0 : (((flags & 1024) != 0) ? 2 : 1));
		return (TextAnchor)(row * 3 + column);
	}

	/// <summary>
	/// Inverse of the mapping above: LowerCenter (7) gives row 2, column 1, so 2 + 1024 = 1026,
	/// TextMeshPro's Bottom.
	/// </summary>
	public static TMPro.TextAlignmentOptions Convert(this TextAnchor align)
	{
		int row = (int)align / 3;
		int column = (int)align % 3;
		int columnBit = 1 << column;
		int rowBit = 256 << row;
		return (TMPro.TextAlignmentOptions)(columnBit + rowBit);
	}

	public static TMPro.FontStyles convertTMPro(this PeldaRel.Datas.FontStyle style)
	{
		switch (style)
		{
		case PeldaRel.Datas.FontStyle.Normal:
		case PeldaRel.Datas.FontStyle.Bold:
		case PeldaRel.Datas.FontStyle.Italic:
		case PeldaRel.Datas.FontStyle.Underline:
		case PeldaRel.Datas.FontStyle.LowerCase:
		case PeldaRel.Datas.FontStyle.UpperCase:
		case PeldaRel.Datas.FontStyle.SmallCaps:
		case PeldaRel.Datas.FontStyle.Strikethrough:
		case PeldaRel.Datas.FontStyle.Superscript:
		case PeldaRel.Datas.FontStyle.Subscript:
		case PeldaRel.Datas.FontStyle.Highlight:
			return (TMPro.FontStyles)style;
		case PeldaRel.Datas.FontStyle.BoldAndItalic:
			return TMPro.FontStyles.Bold | TMPro.FontStyles.Italic;
		case PeldaRel.Datas.FontStyle.BoldAndUnderline:
			return TMPro.FontStyles.Bold | TMPro.FontStyles.Underline;
		case PeldaRel.Datas.FontStyle.ItalicAndUnderline:
			return TMPro.FontStyles.Italic | TMPro.FontStyles.Underline;
		case PeldaRel.Datas.FontStyle.Bold_Italic_Underline:
			return TMPro.FontStyles.Bold | TMPro.FontStyles.Italic | TMPro.FontStyles.Underline;
		default:
			return TMPro.FontStyles.Normal;
		}
	}

	/// <summary>
	/// Rotating about its own anchored position leaves the position unchanged, so only the z angle
	/// changes.
	/// </summary>
	public static void RotateBy(this RectTransform rect, float degree)
	{
		rect.RotateBy(rect.anchoredPosition, degree);
	}

	/// <summary>
	/// The offset from the center is rotated and added back, so a rect at (10, 0) turned 90 degrees
	/// about the origin ends at (0, 10); x and y Euler angles are reset to zero.
	/// </summary>
	public static void RotateBy(this RectTransform rect, Vector2 center, float degree)
	{
		__Matrix2D rotation = new __Matrix2D(3.1415927f * degree / 180f);
		Vector2 offset = rect.anchoredPosition - center;
		rect.anchoredPosition = rotation.Multiply(offset) + center;
		float z = rect.localEulerAngles.z + degree;
		rect.localEulerAngles = z * Vector3.forward;
	}
}
