/*
 * Sort header for the file list. Three buttons pick name, time or size ordering, and each click
 * sets the shared sortBar's CurSortStatus, asks it to re-sort, then redraws the arrow images. The
 * sortBar field must be assigned before Initialize or any click, since every handler reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.FIleBrowser
{
    [Alias(prefabName = "FileBrowser/SortBar")]
    internal class SortBarUI : UIElement
    {
        [SerializeField] Button nameBox;
        [SerializeField] Button updateTimeBox;
        [SerializeField] Button sizeBox;
        [SerializeField] Image nameAscending;
        [SerializeField] Image nameDescending;
        [SerializeField] Image timeAscending;
        [SerializeField] Image timeDescending;
        [SerializeField] Image lengthAscending;
        [SerializeField] Image lengthDescending;

        internal SortBar sortBar;

        protected override void Start()
        {
            nameBox.onClick.AddListener(OnSortByName);
            updateTimeBox.onClick.AddListener(OnSortByTime);
            sizeBox.onClick.AddListener(OnSortByLength);
        }

        /// <summary>
        /// Resets to name ascending and re-enables the three buttons, which SetInteractable can
        /// disable.
        /// </summary>
        internal void Initialize()
        {
            // 默认排序：名称
            sortBar.CurSortStatus = SortStatus.SortByNameInAsc;
            RefreshUI();
            SetInteractable(true);
        }

        /// <summary>
        /// Clicking name while it is ascending flips to descending. From any other state, including
        /// another column, it starts at ascending.
        /// </summary>
        void OnSortByName()
        {
            if (sortBar.CurSortStatus == SortStatus.SortByNameInAsc)
            {
                sortBar.CurSortStatus = SortStatus.SortByNameInDes;
            }
            else
            {
                sortBar.CurSortStatus = SortStatus.SortByNameInAsc;
            }
            sortBar.SortFileList(sortBar.CurSortStatus);
            RefreshUI();
        }

        /// <summary>
        /// Same cycle as name: ascending unless time is already ascending, so from time descending
        /// a click returns to ascending.
        /// </summary>
        void OnSortByTime()
        {
            if (sortBar.CurSortStatus != SortStatus.SortByTimeInAsc)
            {
                sortBar.CurSortStatus = SortStatus.SortByTimeInAsc;
            }
            else
            {
                sortBar.CurSortStatus = SortStatus.SortByTimeInDes;
            }
            sortBar.SortFileList(sortBar.CurSortStatus);
            RefreshUI();
        }

        /// <summary>
        /// Size follows the same cycle, so switching columns always starts that column at
        /// ascending.
        /// </summary>
        void OnSortByLength()
        {
            if (sortBar.CurSortStatus != SortStatus.SortByLengthInAsc)
            {
                sortBar.CurSortStatus = SortStatus.SortByLengthInAsc;
            }
            else
            {
                sortBar.CurSortStatus = SortStatus.SortByLengthInDes;
            }
            sortBar.SortFileList(sortBar.CurSortStatus);
            RefreshUI();
        }

        /// <summary>
        /// Each of the six images is active for exactly one status, so at most one arrow is visible
        /// and it follows CurSortStatus.
        /// </summary>
        internal void RefreshUI()
        {
            var curSortStatus = sortBar.CurSortStatus;
            nameAscending.gameObject.SetActive(curSortStatus == SortStatus.SortByNameInDes);
            nameDescending.gameObject.SetActive(curSortStatus == SortStatus.SortByNameInAsc);

            timeAscending.gameObject.SetActive(curSortStatus == SortStatus.SortByTimeInDes);
            timeDescending.gameObject.SetActive(curSortStatus == SortStatus.SortByTimeInAsc);

            lengthAscending.gameObject.SetActive(curSortStatus == SortStatus.SortByLengthInDes);
            lengthDescending.gameObject.SetActive(curSortStatus == SortStatus.SortByLengthInAsc);
        }

        internal void SetInteractable(bool value)
        {
            nameBox.interactable = value;
            updateTimeBox.interactable = value;
            sizeBox.interactable = value;
        }
    }
}
