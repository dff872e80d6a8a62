/*
 * Groups five SettingIconButton children into a single-choice picker for up, down, left, right and
 * center. Start replaces each child's OnClick with a handler that records the matching
 * Position2DType and calls SetType. SetType clears every child, selects one and reports the type
 * through onRefreshPosition. Start also applies the serialized type, so the listener is called
 * then only if it is already assigned.
 */
using System;
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class SettingPosition2DButton : MonoBehaviour
    {
        [SerializeField]
        SettingIconButton center;
        [SerializeField]
        SettingIconButton up;
        [SerializeField]
        SettingIconButton down;
        [SerializeField]
        SettingIconButton left;
        [SerializeField]
        SettingIconButton right;

        [SerializeField]
        Position2DType type;
        public Action<Position2DType> onRefreshPosition;
        void Start()
        {
            center.OnClick = OnCenterClick;
            up.OnClick = OnUpClick;
            down.OnClick = OnDownClick;
            left.OnClick = OnLeftClick;
            right.OnClick = OnRightClick;
            SetType(type);
        }
        /// <summary>
        /// Clicking the already selected child first toggles it off inside SettingIconButton; this
        /// method then selects it again, so it stays chosen. A type with no matching case leaves
        /// all children cleared but is still reported.
        /// </summary>
        public void SetType(Position2DType type)
        {
            Clear();
            switch (type)
            {
                case Position2DType.center:
                    center.SetSelected(true);
                    break;
                case Position2DType.up:
                    up.SetSelected(true);
                    break;
                case Position2DType.down:
                    down.SetSelected(true);
                    break;
                case Position2DType.left:
                    left.SetSelected(true);
                    break;
                case Position2DType.right:
                    right.SetSelected(true);
                    break;
                default:
                    break;
            }
            onRefreshPosition?.Invoke(type);
        }
        private void Clear()
        {
            center.SetSelected(false);
            up.SetSelected(false);
            down.SetSelected(false);
            left.SetSelected(false);
            right.SetSelected(false);
        }

        private void OnCenterClick()
        {
            type = Position2DType.center;
            SetType(type);
        }

        private void OnUpClick()
        {
            type = Position2DType.up;
            SetType(type);
        }

        private void OnDownClick()
        {
            type = Position2DType.down;
            SetType(type);
        }

        private void OnLeftClick()
        {
            type = Position2DType.left;
            SetType(type);
        }

        private void OnRightClick()
        {
            type = Position2DType.right;
            SetType(type);
        }
    }
}
