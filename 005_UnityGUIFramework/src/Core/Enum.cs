

namespace UnityGUIFramework.Core
{
    public enum AutoLayoutAlign
    {
        /// <summary>
        /// Declaration order matters: RectTransformDriver derives the column from value % 3 and the
        /// row from value / 3.
        /// </summary>
        topleft, top, topright,
        midleft, mid, midright,
        lowleft, low, lowright,

        // The names the program's UI code uses for the same alignments.
        Start = topleft,
        Top = top, TopCenter = top, BeginVertical = top, Vertical_Horizon_UpSide = top,
        UpperRight = topright,
        Left = midleft, LeftCenter = midleft, Justify = midleft,
        Mid = mid, Middle = mid, Center = mid,
        Right = midright, right = midright, RightCenter = midright, MiddleRight = midright,
        Bottom = low,
    }

    /// <summary>
    /// The Elements and Rect values target one item, while the _All values target every item.
    /// </summary>
    public enum UILayoutAutoLayoutTarrget
    {
        Elements, //单个元素
        Rect,//容器
        Elements_All, //所有元素
        Rect_All,  //所有容器
        Self = Rect,
    }
}
