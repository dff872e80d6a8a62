/*
 * Keeps one timeline clip selected for editing at a time and lays a move/resize overlay (gui) over
 * it. Edit parents the overlay next to the clip's RectTransform and copies its geometry. It also
 * works out the free time window between the clip and its neighbouring sibling clips. The
 * overlay's drag code calls the static TestHit, which clamps moves to that window. Size and
 * position events from the overlay mark this editor dirty, and the next Update writes the overlay
 * width back to the clip. UnEdit and ShutdownAndClear put the overlay back under this object and
 * hide it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PeldaRel.Timelines;
using PeldaRel.EditorUI;


public class ContentEditor : MonoBehaviour, IHotkeyHandler
{
    private _Editor Editor;
    /// <summary>
    /// Set in Awake. TestHit, SetEdit and HoveredEndSaveData dereference it directly, so they need
    /// Awake to have run.
    /// </summary>
    private static ContentEditor singleton;
    public ContentEditorGUI gui;
    private ContentEditorSelection m_Selection = new ContentEditorSelection();
    /// <summary>
    /// Set by the overlay's size and position events and consumed once in the next Update, so
    /// several drag events in one frame lead to a single width write-back.
    /// </summary>
    private bool isDirty;
    /// <summary>
    /// Until this time, Update ignores deselect clicks. OnSetNewActiveClip sets it 0.1 s ahead so
    /// the click that started Edit is not also read as a deselect click.
    /// </summary>
    private float cancelSelectTimeClock;

    public static ContentEditor Singleton => singleton;
    public string mediatorName { get; set; } = "ContentEditor";
    public ContentEditorSelection Selection => m_Selection;

    /// <summary>
    /// UnEdit returns early while the frame count is within two frames of this value. For example,
    /// a value of 100 blocks UnEdit on frames 98 to 102.
    /// </summary>
    public static int BlockUnEditFrame;
    /// <summary>
    /// When true, testHit checks against the precomputed minTestTime/maxTestTime window instead of
    /// the Colliders list.
    /// </summary>
    private bool usingMinMaxTest = true;
    /// <summary>
    /// Rebuilt by UpdateAABBColliders from the active clip's visible siblings. It is only walked
    /// when usingMinMaxTest is false.
    /// </summary>
    private List<AABB.Object> Colliders;

    private void Awake()
    {
        singleton = this;
        Editor = new _Editor();
    }

    private void Start()
    {
        gui.gameObject.SetActive(false);
        gui.OnSizeChanged.AddListener(GuiSizeChanged);
        gui.OnPositionChanged.AddListener(GuiPositionChanged);
    }

    private void Update()
    {
        if (isDirty)
        {
            isDirty = false;
            ClearDirty();
        }
        // While no handle is hovered, the overlay is resynced to the clip's rect every frame, so
        // changes made to the clip elsewhere show up on the overlay.
        if (Selection.isSelected && gui.flag == ContentEditorGUIHandles.ContentEditorGUIHandle.None)
        {
            UpdateGUIDetails(Selection.CurrentActive.Rect);
        }

        if (Selection.isSelected && cancelSelectTimeClock < Time.time)
        {
            // ShouldClearDirty also clears the overlay's drag flag, so GuiDragEnd runs once per
            // finished drag, on the mouse-up that ends it.
            if (UserInputUtility.GetUp(0) && gui.ShouldClearDirty())
            {
                GuiDragEnd();
            }
            // A click with pointer y below 256 deselects, unless the Left, Center or Right handle
            // is under the pointer.
            if (UserInputUtility.Click && UserInputUtility.MousePosition.y < 256)
            {
                switch (singleton.gui.flag)
                {
                    case ContentEditorGUIHandles.ContentEditorGUIHandle.Left:
                    case ContentEditorGUIHandles.ContentEditorGUIHandle.Center:
                    case ContentEditorGUIHandles.ContentEditorGUIHandle.Right:
                        break;
                    case ContentEditorGUIHandles.ContentEditorGUIHandle.None:
                        UnEdit();
                        break;
                    default:
                        UnEdit();
                        break;
                }
            }
        }
        if(VisionMaskGraphic3D.pointerStay && ClickCancelSelectArea())
        {
            UnEdit();
        }
    }

    /// <summary>
    /// Ends the active clip's edit session and marks the clip dirty. With no active clip it does
    /// nothing.
    /// </summary>
    public void GuiDragEnd()
    {
        var clip = Selection.CurrentActive;
        clip?.EditorEndEdit();
        if (clip == null)
        {
            return;
        }
        clip.SetDirty();
    }

    internal bool CheckSelectionState(ClipRange clip)
    {
        return Selection.CurrentActiveClip == clip;
    }

    /// <summary>
    /// Lets a clip that changed its own size pull the overlay along with it. Clips other than the
    /// active one are ignored.
    /// </summary>
    internal void NotifySizeChanged(TimelineEditorable_Clip clip)
    {
        if (clip == Selection.CurrentActive)
        {
            UpdateGUIDetails(clip.Rect);
        }
    }

    void GuiPositionChanged(Vector2 arg0)
    {
        isDirty = true;
    }

    void GuiSizeChanged(Vector2 arg0)
    {
        isDirty = true;
    }

    void ClearDirty()
    {
        if (Selection.isSelected)
        {
            UpdateClipProperty();
        }
    }

    /// <summary>
    /// Copies the overlay's width onto the active clip, floored at 5 to match the overlay's own
    /// minimum. For example, a width of 3.2 is written as 5. Position is not copied here.
    /// </summary>
    void UpdateClipProperty()
    {
        var currentActive = Selection.CurrentActive;
        var Min = 5;
        var width = gui.Rect.rect.width;
        if (width < Min)
        {
            width = Min;
        }
        currentActive.Width = width;
    }

    public void Edit(TimelineEditorable_Clip clip)
    {
        // Editing a different clip first calls onUnEdit on the previous one. Re-editing the same
        // clip skips that call.
        if (clip != Selection.CurrentActive)
        {
            Selection.CurrentActive?.onUnEdit();
        }

        Editor.SetActive();
        Selection.SetSelect(clip);
        // Clips that cannot resize get a move-only overlay, with both edge handles hidden.
        gui.SetStateMoveOnly(!clip.CanResize);
        var properties = clip.GetProperties();

        Selection.ClearSelect();
        clip.OnBeginEdit?.Invoke();
        // The overlay is placed on the clip before OnSetNewActiveClip turns it on and builds the
        // collision window from the clip's parent.
        UpdateSelectedRect(clip.Rect);
        Selection.SetSelect(clip);
        OnSetNewActiveClip();
    }

    /// <summary>
    /// Re-parenting to the clip's parent puts the overlay in the same coordinate space. Copying the
    /// anchors, pivot, size and position then makes it cover the clip exactly.
    /// </summary>
    public void UpdateSelectedRect(RectTransform rect)
    {
        gui.transform.SetParent(rect.parent);
        gui.Rect.anchorMax = rect.anchorMax;
        gui.Rect.anchorMin = rect.anchorMin;
        gui.Rect.pivot = rect.pivot;
        UpdateGUIDetails(rect);
    }

    private void OnSetNewActiveClip()
    {
        OnSelectionStateChange();
        cancelSelectTimeClock = Time.time + 0.1f;
        UpdateAABBColliders();
    }

    private void UpdateGUIDetails(RectTransform rect)
    {
        if (rect == null)
        {
            return;
        }
        gui.Rect.sizeDelta = rect.sizeDelta;
        gui.Rect.anchoredPosition = rect.anchoredPosition;
        // Moving the overlay to last sibling draws it above the clips that share its parent.
        gui.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Builds the free window around the active clip from its active siblings. maxTestTime is the
    /// earliest start of another clip at or after the active clip's end. minTestTime is the latest
    /// end of another clip at or before its start. Times are multiplied by 60 and truncated before
    /// comparing. For example, with the active clip at 2–4 and others at 0–1.5 and 5–7, the window
    /// is 1.5 to 5. With no neighbour on a side, the window falls back to 0 or
    /// Player.CaptureMaxLength.
    /// </summary>
    private void UpdateAABBColliders()
    {
        if (Colliders == null)
        {
            Colliders = new List<AABB.Object>();
        }
        Colliders.Clear();

        var focus = Selection.CurrentActive;
        // Uses Unity's object check, so a destroyed clip also stops here. Colliders are then empty
        // and the previous window values stay as they were.
        if (!focus)
        {
            return;
        }

        var parent = focus.Rect.parent as RectTransform;
        var allClips = new List<TimelineEditorable_Clip>();
        for (int i = 0; i < parent.childCount; i++)
        {
            var clip = parent.GetChild(i).GetComponent<TimelineEditorable_Clip>();
            if (clip && clip.gameObject.activeInHierarchy)
            {
                allClips.Add(clip);
            }
        }

        for (int i = 0; i < allClips.Count; i++)
        {
            var clip = allClips[i];
            // The focused clip and the overlay's own object are left out of the collider list.
            if (focus != clip && gui.gameObject != clip.gameObject)
            {
                Colliders.Add(new AABB.Object(clip.Rect));
            }
        }


        var otherClips = new List<TimelineEditorable_Clip>(allClips);
        otherClips.Remove(focus);

        var mmin = otherClips.ConvertAll((t) => t.Clip.start);
        var mmax = otherClips.ConvertAll((t) => t.Clip.end);

        mmin.Sort();
        mmax.Sort();

        var ratio = 60;
        int endCompare = (int)(focus.Clip.end * ratio);
        float maxLength = Player.CaptureMaxLength;
        mmin.RemoveAll((t) => (int)(t * ratio) < endCompare);
        if (mmin.Count > 0)
        {
            maxLength = Mathf.Min(mmin.ToArray());
        }

        float minLength = 0;
        float startCompare = (int)(focus.Clip.start * ratio);
        mmax.RemoveAll((t) =>
        {
            if ((int)(t * ratio) > startCompare) return true;
            return false;
        });
        if (mmax.Count > 0)
        {
            minLength = Mathf.Max(mmax.ToArray());
        }
        minTestTime = minLength;
        maxTestTime = maxLength;
    }
    /// <summary>
    /// Same teardown as UnEdit, but it skips the frame block and does not call onUnEdit on the
    /// clip.
    /// </summary>
    public void ShutdownAndClear()
    {
        gui.transform.SetParent(transform);
        ContentEditorHover.Editor.transform.SetParent(transform);
        ContentEditorHover.Editor.SetVisible(false);
        Selection.ClearSelect();
        OnSelectionStateChange();
        Selection.ClearSelect();
        Editor.SetDeactive();
    }
    public void UnEdit()
    {
        if (Mathf.Abs(Time.frameCount - BlockUnEditFrame) < 3)
        {
            return;
        }
        // Returns the overlay and the hover editor to this object's hierarchy before hiding them.
        gui.transform.SetParent(transform);
        ContentEditorHover.Editor.transform.SetParent(transform);
        ContentEditorHover.Editor.SetVisible(false);
        Selection.CurrentActive?.onUnEdit();
        Selection.ClearSelect();
        OnSelectionStateChange();
        Selection.ClearSelect();
        Editor.SetDeactive();
    }

    private void OnSelectionStateChange()
    {
        gui.gameObject.SetActive(Selection.isSelected);
    }

    internal float minTestTime;
    internal float maxTestTime;

    /// <summary>
    /// from and to are anchored x positions. On a hit, position receives the stopping x. Without
    /// the min/max test, colliders are sorted by start. Moving right returns the first reported
    /// hit. Moving left collects every hit and returns the largest position.
    /// </summary>
    private bool testHit(float from, float to, out float position)
    {
        if (usingMinMaxTest)
        {
            return minMaxTestHit(from, to, out position);
        }
        position = to;

        Colliders.Sort((AABB.Object a, AABB.Object b) => { return a.start.CompareTo(b.start); });

        if (from < to)
        {
            for (int i = 0; i < Colliders.Count; i++)
            {
                if (AABB.HitTest.TestHit(from, to, Colliders[i], out position))
                {
                    return true;
                }
            }
        }
        else
        {
            var tempPositions = new List<float>();
            for (int i = 0; i < Colliders.Count; i++)
            {
                float p;
                if (AABB.HitTest.TestHit(from, to, Colliders[i], out p))
                {
                    tempPositions.Add(p);
                }
            }
            if (tempPositions.Count > 0)
            {
                position = Mathf.Max(tempPositions.ToArray());
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Converts both positions to time and clamps the target into the window. If the start is
    /// already outside the window, it reports a hit at from, which stops the motion. Example: with
    /// a window of 1.5–5, from at 3 s and to at 6 s, toT is at least 5, so the result is (5 +
    /// Offset) * Time2AnchoredPosition. A target exactly on a bound also counts as a hit.
    /// </summary>
    private bool minMaxTestHit(float from, float to, out float position)
    {
        float fromT = Player.TimelineAnchorPositionToTime(from);
        float toT = Player.TimelineAnchorPositionToTime(to);
        float _toT = fromT;
        if (fromT > maxTestTime || fromT < minTestTime)
        {
            position = from;
            return true;
        }
        if (toT <= minTestTime)
        {
            _toT = minTestTime;
        }
        else if (toT >= maxTestTime)
        {
            _toT = maxTestTime;
        }
        else
        {
            _toT = toT;
            position = to;
            return false;
        }

        position = (_toT + Player.Offset) * Player.Time2AnchoredPosition;
        return true;
    }

    public static bool TestHit(float from, float to, out float position)
    {
        return singleton.testHit(from, to, out position);
    }

    /// <summary>
    /// Delete reads the active clip before UnEdit, because UnEdit empties the selection.
    /// </summary>
    private class _Editor : editorbase
    {
        public _Editor()
        {
            EditorName = "Content Editor";
        }

        public override bool Delete()
        {
            if (!singleton.Selection.isSelected)
            {
                return false;
            }
            var focus = singleton?.Selection.CurrentActive;
            singleton?.UnEdit();
            focus.Delete();
            return true;
        }

        public override bool Copy()
        {
            return true;
        }

        public override bool Paste()
        {
            return true;
        }
    }


    public bool Delete()
    {
        if (!Selection.isSelected)
        {
            return false;
        }
        // The clip is captured before UnEdit clears Selection, so it can still be deleted
        // afterwards.
        var focus = Selection.CurrentActive;
        UnEdit();
        focus.Delete();
        return true;
    }

    public bool Copy()
    {
        return true;
    }

    public bool Paste()
    {
        return true;
    }
    /// <summary>
    /// Writes the overlay width back and ends the edit in one step, outside the dirty-flag path in
    /// Update.
    /// </summary>
    internal static void HoveredEndSaveData()
    {
        singleton.UpdateClipProperty();
        singleton.GuiDragEnd();
    }

    /// <summary>
    /// True for a click that is not over the 3D vision mask, with pointer y above 180 and x left of
    /// the rightmost 320 pixels of the screen.
    /// </summary>
    internal static bool ClickCancelSelectArea()
    {
        if (UserInputUtility.Click && !VisionMaskGraphic3D.pointerStay && UserInputUtility.MousePositionv2.y > 180  && UserInputUtility.MousePositionv2.x < Screen.width - 320)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A null clip deselects. A clip with no Clip is logged and ignored, and the current selection
    /// stays as it is.
    /// </summary>
    internal static void SetEdit(TimelineEditorable_Clip clip = null)
    {
        if (clip != null)
        {
            if (clip.Clip == null)
            {
                Debug.LogError(clip.name + " cannot be edit..");
                return;
            }
            EvravelDebug.Log("Edit:" + clip?.name);
            singleton.Edit(clip);
        }
        else
        {
            singleton.UnEdit();
        }
    }

    public static void OnEditorGuiClick()
    {
        print("single");
        singleton?.Selection.CurrentActive?.OnSelectedClick();
    }
    public static void OnEditorGuiDoubleClick()
    {
        print(singleton.Selection.CurrentActive.GetType().Name);
        singleton?.Selection.CurrentActive?.OnSelectedDoubleClick();
    }
}
