/*
 * Editor timeline track for camera flags, which are time-stamped position and rotation keys held
 * in a CameraConfigFile and saved as a JSON array. In Awake the instance registers itself as the
 * static singleton, and static helpers such as AddFlag, SaveConfig, IndexOf, SetConfig and the
 * QuickCreate methods act through it. They therefore need a live instance that has a config. New
 * flags capture the editor camera's current transform, and adding one saves the config and sets a
 * dirty flag that Update consumes. UpdateCameraPosition finds the flags around a time: it snaps to
 * the earlier flag, or interpolates towards the next one when that one is Roaming.
 */
using ICSharpCode.SharpZipLib.GZip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PeldaRel;
using static PeldaRelEditor;
using UnityEngine;
using UnityEngine.UI;
using Vision.MovieDirector;

public class Timeline_Camera : MonoBehaviour, IPlayableObject
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; among the static entry points, only
    /// checkInitialTransformSnap and SetVisible check it for null.
    /// </summary>
    static Timeline_Camera singleton;
    static Material grayMaterial;

    private const string fileName = "CameraGroups";
    private const string fileType = ".json";

    CameraConfigFile m_Config;
    /// <summary>
    /// Reads through m_Config, so a config must already be assigned.
    /// </summary>
    bool isSetDefaultPosition => m_Config.defaultPositionWasSet;

    [SerializeField]
    AnimationCurveDetails[] Curves;

    [SerializeField]
    Toggle disableCameraFollow;

    [SerializeField]
    Button foldBtn;

    /// <summary>
    /// Set by SetDirty and cleared in Update, so several changes within one frame cause a single
    /// Refresh and path update.
    /// </summary>
    bool isDirty;
    /// <summary>
    /// True only while CameraTypeStateChanged is setting the toggle.
    /// </summary>
    bool preventEvent;

    [SerializeField]
    private LineRenderer cameraRouteLineRenderer;

    private bool lastUpdatedFrameEditorState = false;
    private bool lastUpdatedFramePlayerState = false;

    internal bool isFold;
    private float marktime;

    internal static Material GetTraceImageMat()
    {
        // Built once and shared. If the shader fails to load, the error is logged and null is
        // returned, and the next call tries again.
        if (grayMaterial == null)
        {
            var shaderName = "Vision3D/GreyImageMaskable";
            var shader = ResMgr.Load<Shader>(shaderName);
            if (shader != null)
            {
                grayMaterial = new Material(shader);
                grayMaterial.SetFloat("_Level", 1.2f);
            }
            else Debug.LogError("Shader " + shaderName + " cant loaded.");
        }

        return grayMaterial;
    }

    internal static void SetConfig(CameraConfigFile file)
    {
        singleton.m_Config = file;
    }

    private static string FileName => (fileName + fileType);

    private void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    public void Ev_HoverStateChanged(bool value)
    {
    }

    private void Update()
    {
        if (isDirty)
        {
            isDirty = false;
            Refresh();
            UpdatePreviewPathInfo();
        }
    }

    bool checkEditorState()
    {
        return false;
    }

    void UpdatePreviewPathInfo()
    {
    }

    void createFlagAtThisTime()
    {
        // Starts from the current playback time, which checkMarkTimeForKnowFlags then moves away
        // from existing flags before the roaming node is created there.
        marktime = Player.Time.time;

        checkMarkTimeForKnowFlags();
        CreateRoamingNode();

        SetDirty();
    }

    // 此方法优先关注前面，只要前面有flag，就一定在0.2秒以外
    private void checkMarkTimeForKnowFlags()
    {
        float keyframeMinOffsetDis = 0.2f;

        List<FlagsDetail> knowFlags = new List<FlagsDetail>(m_Config.flags);
        knowFlags.Sort(SortFlagByKeyframeTime);

        int i = 0;
        bool hasMore = false;
        // Finds i, the index of the last flag at or before marktime, and whether any flag follows
        // it. If even the first flag is later, i stays 0 and hasMore stays false.
        for (int k = 0; k < knowFlags.Count; k++)
        {
            if (knowFlags[k].time > marktime)
            {
                break;
            }
            else
            {
                i = k;
                hasMore = (k + 1 < knowFlags.Count);
            }
        }

        // With no later flag, marktime is pushed to at least 0.2 s after flag i. Example: with
        // flags at 0 and 1, a marktime of 1.1 becomes 1.2, while 1.5 stays as it is.
        if (hasMore == false)
        {
            // 如果最后一个flag太近，就把markTime移到后面
            FlagsDetail lastFlag = knowFlags[i];
            if (marktime >= (lastFlag.time + keyframeMinOffsetDis))
            {
                return;
            }
            else
            {
                marktime = lastFlag.time + keyframeMinOffsetDis;
                return;
            }
        }
        else
        {
            // Walks the gaps from flag i onward and uses the first gap wider than 0.4 s, clamping
            // marktime to stay 0.2 s from both ends. Example: flags 0, 1, 2 and marktime 1.9 give
            // 1.8. With flags 0 and 0.3 and marktime 0.1 there is no wide gap, so marktime lands
            // 0.2 s after the last flag, at 0.5.
            for (int j = i; j < knowFlags.Count; j++)
            {
                hasMore = (j + 1) < knowFlags.Count;

                if (hasMore)
                {
                    var first = knowFlags[j].time;
                    var second = knowFlags[j + 1].time;
                    if (second - first > (keyframeMinOffsetDis * 2))
                    {
                        first += keyframeMinOffsetDis;
                        second -= keyframeMinOffsetDis;
                        marktime = Mathf.Clamp(marktime, first, second);
                        return;
                    }
                }
                else
                {
                    marktime = knowFlags[j].time + keyframeMinOffsetDis;
                    return;
                }
            }
        }
    }

    internal static void SetFlagDirty(FlagsDetail source)
    {
        // Any flag change simply schedules a refresh on the next Update.
        singleton.SetDirty();
    }

    internal static int IndexOf(FlagsDetail detail)
    {
        return singleton.m_Config.flags.IndexOf(detail);
    }

    private void CheckMarkTimeForKnownFlags()
    {
        float keyframeMinOffsetDis = 0.2f;

        List<FlagsDetail> knownFlags = new List<FlagsDetail>(m_Config.flags);
        knownFlags.Sort(SortFlagByKeyframeTime);

        FlagsDetail marktoo_small = null;
        FlagsDetail marktoo_large = null;
        // marktoo_small becomes the last flag at or before marktime. marktoo_large is the flag one
        // index past the first later flag, when such a flag exists.
        for (int i = 0; i < knownFlags.Count; i++)
        {
            if (knownFlags[i].time > marktime)
            {
                if ((i + 1) >= knownFlags.Count)
                    break;
                marktoo_large = knownFlags[i + 1];
                break;
            }
            else
            {
                marktoo_small = knownFlags[i];
            }
        }

        if (marktoo_small != null)
        {
            if (marktime - marktoo_small.time >= keyframeMinOffsetDis)
            {
                return;
            }
            else if (marktoo_large != null && (marktoo_large.time - keyframeMinOffsetDis) >= marktime)
            {
                marktime = marktoo_small.time + keyframeMinOffsetDis;
                return;
            }
        }

        // Drops flags more than 0.2 s before marktime. Because the last loop pass always assigns,
        // marktime ends 0.2 s after the latest remaining flag. Example: flags 0, 1, 2 and marktime
        // 1.05 keep flags 1 and 2 and give 2.2. If no flags remain, marktime is unchanged.
        float minTime = marktime - keyframeMinOffsetDis;
        knownFlags.RemoveAll(item => item.time < minTime);

        var count = knownFlags.Count;

        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                if (count - 1 > i)
                {
                    if (knownFlags[i + 1].time - knownFlags[i].time >= keyframeMinOffsetDis * 2)
                        marktime = knownFlags[i].time + keyframeMinOffsetDis;
                }
                else marktime = knownFlags[i].time + keyframeMinOffsetDis;
            }
        }
    }

    private int SortFlagByKeyframeTime(FlagsDetail x, FlagsDetail y)
    {
        return x.time.CompareTo(y.time);
    }

    private void foldButtonClicked()
    {
        isFold = !isFold;
        foldDetailChanged();
    }

    private void foldDetailChanged()
    {
        var rectTrans = transform as RectTransform;
        var sizeDelta = rectTrans.sizeDelta;

        sizeDelta.y = isFold ? 31 : 76;

        rectTrans.sizeDelta = sizeDelta;
    }

    private void SetDirty()
    {
        isDirty = true;
    }

    internal static void checkInitialTransformSnap(Vector3 position, Quaternion rotation)
    {
        singleton?.editorSceneWasLoaded(position, rotation);
    }

    private void editorSceneWasLoaded(Vector3 position, Quaternion rotation)
    {
        // The marker is set before the other checks, so this runs at most once per config. A
        // config with more than one flag is marked but otherwise left alone. Configs read from
        // JSON already have the marker set.
        if (isSetDefaultPosition) return;
        m_Config.defaultPositionWasSet = true;

        var flags = m_Config.flags;

        if (flags.Count > 1)
        {
            return;
        }

        // With no flags, an initial Flash flag at time 0 is added first. Then the single flag
        // takes the transform passed in.
        if (flags.Count == 0)
        {
            flags.Add((new FlagsDetail
            {
                notice = "initial position",
                position = position,
                rotation = rotation,
                time = 0,
                type = CameraFlag.Flash
            }));
        }

        var detail = flags[0];
        detail.position = position;
        detail.rotation = rotation;
        m_Config.flags[0] = detail;
    }

    internal void CameraTypeStateChanged(bool visible)
    {
        preventEvent = true;
        // Inverted: a visible camera type means camera follow is not disabled.
        disableCameraFollow.isOn = !visible;
        preventEvent = false;
    }


    private List<FlagsDetail> computeNeedsToDisplayFlags()
    {
        // The visible span in timeline time runs from -Player.Offset across the screen width minus
        // 125, scaled by Player.TimeFiexScale. Flags with start <= time < end are kept.
        float start = -Player.Offset;
        float end = (Screen.width - 125) * Player.TimeFiexScale;

        return m_Config.flags.FindAll(go => (start <= go.time) && (end > go.time));
    }


    private void CompareDrawableItems(List<FlagsDetail> needstoDraw)
    {
    }

    private void Refresh()
    {
    }

    private void tryCancelSelectIf()
    {
    }

    private void PrintDetails()
    {
    }

    private void CraeteFlushNode()
    {
        QuickCreateFlushPoint(marktime);
    }

    internal static void QuickCreatePoint(float markTime, CameraFlag flag)
    {
        // CameraFlag values other than Flash and Roaming create nothing.
        switch (flag)
        {
            case CameraFlag.Flash: QuickCreateFlushPoint(markTime); break;
            case CameraFlag.Roaming: QuickCreateRoamingPoint(markTime); break;
        }
    }

    internal static void QuickCreateRoamingPoint(float markTime)
    {
        // Built as a Flash flag, then retyped and relabelled as Roaming before it is added.
        var t = CreateFlushAt(markTime);
        t.type = CameraFlag.Roaming;
        t.notice = "漫游节点";
        AddFlag(t);
    }

    internal static void QuickCreateFlushPoint(float marktime)
    {
        var t = CreateFlushAt(marktime);
        AddFlag(t);
        return;
    }

    /// <summary>
    /// Appends without sorting or spacing checks, so the list keeps insertion order. This is why
    /// the readers sort a copy or scan the whole list by time.
    /// </summary>
    internal static void AddFlag(FlagsDetail detail)
    {
        singleton.m_Config.flags.Add(detail);
        SaveConfig();
        singleton.SetDirty();
    }

    /// <summary>
    /// Captures the editor camera's current transform; the flag is not stored until it is passed to
    /// AddFlag.
    /// </summary>
    internal static FlagsDetail CreateFlushAt(float time)
    {
        return new FlagsDetail()
        {
            time = time,
            type = CameraFlag.Flash,
            notice = "闪现节点",
            position = PeldaRelEditor.Editor.CameraModule.EditorCamera.transform.position,
            rotation = PeldaRelEditor.Editor.CameraModule.EditorCamera.transform.rotation,
        };
    }

    internal static void SetVisible(bool visible = true)
    {
        if (singleton)
        {
            singleton.gameObject.SetActive(visible);
        }
    }

    internal static void Flush()
    {
        SaveConfig();
    }

    public static void SaveConfig()
    {
        // Writes the whole flag list to the config path synchronously.
        singleton.m_Config.Flush();
    }

    private void CreateRoamingNode()
    {
        // Uses the marktime adjusted in createFlagAtThisTime, saves right away and marks the track
        // dirty.
        var detail =
        new FlagsDetail()
        {
            time = marktime,
            type = CameraFlag.Roaming,
            notice = "漫游节点",
            position = PeldaRelEditor.Editor.CameraModule.EditorCamera.transform.position,
            rotation = PeldaRelEditor.Editor.CameraModule.EditorCamera.transform.rotation,
        };

        m_Config.flags.Add(detail);
        m_Config.Flush();

        SetDirty();
    }

    public string mediatorName { get; set; } = "Timeline_Camera";

    public void SendNotification(string name, object data)
    {
    }

    List<EditorDecision> m_BlockCameraTraceDecisions = new List<EditorDecision>();

    private bool CanAnimateCamera()
    {
        // Camera motion applies during playback, or when editor follow is enabled in the config.
        return Player.isPlaying || m_Config.EditorCameraFollow;
    }

    private bool somethingBlockCamera()
    {
        // A single decision with a true value is enough to block; an empty list blocks nothing.
        foreach (var decision in m_BlockCameraTraceDecisions)
        {
            if (decision.value)
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateCameraPosition(float time)
    {
        var flags = m_Config.flags;
        FlagsDetail lastFlag = null;
        FlagsDetail nextFlag = null;

        // Scans the unsorted list. lastFlag is the latest flag at or before time, and a tie goes
        // to the later list entry. nextFlag is the earliest flag strictly after time, and a tie
        // keeps the first entry.
        for (int i = 0; i < flags.Count; i++)
        {
            var flag = flags[i];

            if (flag.time <= time)
            {
                if (lastFlag == null)
                {
                    lastFlag = flag;
                }
                else if (lastFlag.time <= flag.time)
                {
                    lastFlag = flag;
                }
            }

            else
            {
                if (nextFlag == null)
                {
                    nextFlag = flag;
                }
                else if (nextFlag.time > flag.time)
                {
                    nextFlag = flag;
                }
            }

        }

        // With no next flag, or a Flash flag next, the camera holds the last flag's transform.
        if (nextFlag == null || nextFlag.type == CameraFlag.Flash)
        {
            if (lastFlag != null)
            {
                ApplyPositionDetails(lastFlag.position, lastFlag.rotation);
            }
            else
            {
                print("<color=red>error. can not find any flag from time line camera m_Config</color>");
            }
        }
        else if (nextFlag.type == CameraFlag.Roaming)
        {
            // Example: last flag at 2 s, next Roaming flag at 4 s and time 3 s give lerp 0.5,
            // which puts the camera halfway between the two transforms.
            var jianju = nextFlag.time - lastFlag.time;
            if (jianju == 0)
            {
                return;
            }
            var lerp = Mathf.Clamp01((time - lastFlag.time) / jianju);

            var position = Vector3.Lerp(lastFlag.position, nextFlag.position, lerp);
            var rotation = Quaternion.Lerp(lastFlag.rotation, nextFlag.rotation, lerp);
            ApplyPositionDetails(position, rotation);
        }
        else
        {
            Debug.LogWarning("Unknow error");
        }
    }

    private void ApplyPositionDetails(Vector3 position, Quaternion rotation)
    {
        var ct = PeldaRelEditor.Editor.CameraModule.EditorCamera.transform;
        ct.position = position;
        ct.rotation = rotation;
    }

    private void onApplySelectedObjectsClicked()
    {
        var currentCamerIsActive = PeldaRelEditor.Editor.CameraModule.EditorCamera;
    }

    private void onResetObjectsClicked()
    {
    }

    public void Seek(int frame)
    {
    }

    public void Seek(float time)
    {
    }


    public void Prepare()
    {
    }

    public void QuitPlay()
    {
    }


    internal static void SetCurrentActiveModuleState(CameraFlag type)
    {
    }

    internal static void SendApply()
    {
        singleton.onApplySelectedObjectsClicked();
    }

    /// <summary>
    /// Persists only the flag list, as a JSON array of FlagsDetail. If the file is missing, the
    /// parameterless constructor moves the editor camera to (3,3,3), aims it at the origin, and
    /// saves a single Flash flag with that transform. defaultPositionWasSet stays false in that
    /// case. Otherwise the file is read, and the list falls back to empty if reading throws.
    /// </summary>
    internal class CameraConfigFile : VisionFileJsonSerialized
    {
        internal bool defaultPositionWasSet = false;

        public List<FlagsDetail> flags;

        public override bool MarkAsDirty => markAsDirty;

        private bool markAsDirty = false;
        public bool EditorCameraFollow { get; set; }

        public CameraConfigFile()
        {
            Name = FileName;
            Extension = fileType;
            if (File.Exists(Path) == false)
            {
                flags = new List<FlagsDetail>();

                var editorCameraTransfrom = PeldaRelEditor.Editor.CameraModule.EditorCamera.transform;

                editorCameraTransfrom.position = Vector3.one * 3;
                editorCameraTransfrom.LookAt(Vector3.zero);

                var editorCamera = PeldaRelEditor.Editor.CameraModule.EditorCamera;

                var initialDetails = new FlagsDetail()
                {
                    notice = "First Location， Can not move ",
                    time = 0,
                    type = CameraFlag.Flash,
                    position = editorCamera.transform.position,
                    rotation = editorCamera.transform.rotation,
                };

                flags.Add(initialDetails);

                Flush();

            }
            else
            {

                try
                {
                    ReadFile(Path);
                }
                catch
                {
                    Debug.LogError("Cannot Read file " + Path);
                    flags = new List<FlagsDetail>();
                }
            }
        }

        public CameraConfigFile(string filename)
        {
            // Name and Extension are split from the given path. If that file does not exist,
            // ReadFile does nothing and flags stays null.
            this.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
            this.Extension = System.IO.Path.GetExtension(filename);
            ReadFile(filename);
        }

        public override List<string> ListDependence()
        {
            return new List<string>();
        }

        public override void CopyThisTo(Stream s)
        {
            // Like Flush, this writes only flags; defaultPositionWasSet and EditorCameraFollow are
            // not part of the stream.
            CopyObjectTo(flags, s);
        }

        public override void ReadFile(string filename)
        {
            if (File.Exists(filename))
            {
                var json = File.ReadAllText(filename);

                onReadFromJson(json);
            }
        }

        protected override void onReadFromJson(string json)
        {
            // Any file read successfully counts as already having its default position, so
            // editorSceneWasLoaded leaves it alone.
            defaultPositionWasSet = true;
            flags = new List<FlagsDetail>(LitJson.JsonMapper.ToObject<FlagsDetail[]>(json));
        }

        public override void Flush(WorkCache.SaveWorkCacheAsync sca = null)
        {
            // The optional cache status is filled in before the synchronous write below.
            if (sca != null)
            {
                sca.finished = true;
                sca.hasError = false;
                sca.message = "";
            }
            var json = VisionHelper.ToJson(flags.ToArray(), false);
            File.WriteAllText(Path, json);
        }

    }

    /// <summary>
    /// A class, so the lists hold shared references: changing a flag obtained from the config
    /// changes the stored flag.
    /// </summary>
    public class FlagsDetail
    {
        public float time;
        public CameraFlag type;
        public string notice;

        public Vector3 position;
        public Quaternion rotation;
    }

    /// <summary>
    /// Marked Serializable because Unity serializes custom structs in a field such as Curves only
    /// when they carry this attribute.
    /// </summary>
    [Serializable]
    struct AnimationCurveDetails
    {
        public string Name;
        public AnimationCurve curve;
    }

}
