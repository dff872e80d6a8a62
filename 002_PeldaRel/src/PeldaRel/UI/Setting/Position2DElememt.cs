/*
 * Labelled 2D-position picker: the button reports a chosen Position2DType to RefreshPosition,
 * which stores it as Value and sends it to DrawData.
 */
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    public class Position2DElememt : TextElement<Position2DType>
    {
        [SerializeField]
        private SettingPosition2DButton btn;

        protected override void Start()
        {
            base.Start();
            btn.onRefreshPosition = RefreshPosition;
        }


        /// <summary>
        /// This only updates the button's display; Value is left unchanged and nothing is reported.
        /// </summary>
        internal void SetData(Position2DType type)
        {
            btn.SetType(type);
        }

        private void RefreshPosition(Position2DType type)
        {
            Value = type;
            RefreshData();
        }
    }
}
