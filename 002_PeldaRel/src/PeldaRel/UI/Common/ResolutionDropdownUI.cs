using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Global;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// The drop-down under the resolution button of the title bar: an entry for each resolution
    /// (AppResolution) and each UI scale (AppUiScale), made from the view's item (a text). A choice goes
    /// through Global.Program.UpdateResolution and is kept in the editor settings.
    /// </summary>
    class ResolutionDropdownUI : PopupBlockUI
    {
        [SerializeField]
        Text item;

        protected override void Start()
        {
            base.Start();
            foreach (AppResolution res in Enum.GetValues(typeof(AppResolution)))
            {
                var size = new Vector2Int((int)res, res == AppResolution._1366x768 ? 768 : (int)res * 9 / 16);
                AddItem($"{size.x}x{size.y}", () => Choose(Global.Program.UIScale, size));
            }
            foreach (AppUiScale scale in Enum.GetValues(typeof(AppUiScale)))
                AddItem($"{(int)scale}%", () => Choose((int)scale / 100f, AM3D.program.WmdMgr.size + Vector2Int.up * 40));
        }

        void AddItem(string text, UnityEngine.Events.UnityAction choose)
        {
            var entry = Instantiate(item, item.transform.parent);
            entry.name = entry.text = text;
            entry.gameObject.SetActive(true);
            entry.gameObject.AddComponent<Entry>().choose = choose;
        }

        /// <summary>
        /// An entry takes its choice on the press: the block hides itself at any press that it does
        /// not take, before a click could arrive.
        /// </summary>
        class Entry : MonoBehaviour, IPointerDownHandler
        {
            internal UnityEngine.Events.UnityAction choose;

            public void OnPointerDown(PointerEventData eventData) => choose();
        }

        void Choose(float scale, Vector2Int size)
        {
            Global.Program.UpdateResolution(scale, size);
            var setting = AM3D.program.Setting;
            setting.UIScale = Global.Program.UIScale;
            setting.ResolutionWidth = size.x;
            setting.ResolutionHeight = size.y;
            AM3D.program.WriteSettingToFile();
            SetVisible(false);
        }
    }
}
