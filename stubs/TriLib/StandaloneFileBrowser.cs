// Stand-in for TriLib's bundled file dialogs (TriLibCore.SFB: StandaloneFileBrowser,
// ExtensionFilter, ItemWithStream). No dialog is shown: each call answers with the next entry of
// StandaloneFileBrowser.Answers (set by a test), else with the paths in the environment setting
// TRILIB_SFB_ANSWER (separated by '|'), else as a cancelled dialog.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TriLibCore.SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    /// <summary>One chosen file or folder.</summary>
    public class ItemWithStream
    {
        public string Name { get; set; }
    }

    public static class StandaloneFileBrowser
    {
        public const string AnswerSetting = "TRILIB_SFB_ANSWER";

        /// <summary>The answers of the next dialogs, one per dialog; an empty array is a cancel.</summary>
        public static readonly Queue<string[]> Answers = new Queue<string[]>();

        static string[] NextAnswer()
        {
            if (Answers.Count > 0) return Answers.Dequeue() ?? new string[0];
            var setting = Environment.GetEnvironmentVariable(AnswerSetting);
            if (string.IsNullOrEmpty(setting)) return new string[0];
            return setting.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static IList<ItemWithStream> Items(bool multiselect)
        {
            var paths = NextAnswer();
            if (!multiselect) paths = paths.Take(1).ToArray();
            return paths.Select(p => new ItemWithStream { Name = p }).ToList();
        }

        public static IList<ItemWithStream> OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect) =>
            Items(multiselect);

        public static IList<ItemWithStream> OpenFolderPanel(string title, string directory, bool multiselect) =>
            Items(multiselect);

        /// <summary>Null when the dialog is cancelled.</summary>
        public static ItemWithStream SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions) =>
            Items(false).FirstOrDefault();

        public static ItemWithStream SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            SaveFilePanel(title, directory, defaultName, new[] { new ExtensionFilter("", extension) });
    }
}
