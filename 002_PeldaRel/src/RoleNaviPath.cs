/*
 * RoleNaviPath wraps a CharacterMotivate's key list and switches visibility through the abstract
 * Show and Hide. RoleNaviPathLineRenderer draws the path with three LineRenderers: the active
 * route, a creation preview, and a grey view of a referenced path. A RoleNavDrawer places an agent
 * for each key. Drawing the grey view makes RoleNaviPathPhysics lay a box collider along each
 * segment and raycast the editor camera ray against them every frame; a click calls Insert on
 * GenericPathEditorModule.RoleRenderer, which adds a key at the hit point with a time interpolated
 * between the segment's ends. CreateInstance builds the renderer, and its init step creates the
 * line renderers that the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel;
using PeldaRel.PathEditor;
using PeldaRel.UI;
using static PeldaRelEditor;
using Object = UnityEngine.Object;

/// <summary>
/// 一个路径的实体.
/// 将一根绳子上的疙瘩保存到这个玩意儿里面
/// 的到这个东西的方式有: 拷贝现有的玩意儿, 创建新的玩意儿.
/// </summary>
public abstract class RoleNaviPath : MonoBehaviour
{
    /// <summary>
    /// The key container; the indexer and KeyCount throw if it is null.
    /// </summary>
    public CharacterMotivate Path
    {
        get; set;
    }


    public RoleNaviPathKey this[int index]
    {
        get
        {
            return Path.Keys[index];
        }
    }

    public int KeyCount { get { return Path.Keys.Count; } }
    public CharacterBehaviour Role { get; internal set; }

    public bool isShown { get; private set; }



    public void AddKey(Transform flag)
    {

    }

    /// <summary>
    /// Does nothing if the value is unchanged. Otherwise it calls the opposite of the current state
    /// and then records the new one. Example: isShown false and value true runs Show.
    /// </summary>
    public void SetVislble(bool value)
    {
        if (value == isShown)
        {
            return;
        }

        if (isShown)
        {
            Hide();
        }
        else
        {
            Show();
        }

        isShown = value;
    }

    public abstract void Hide();

    public abstract void Show();

    public abstract void SetDirty();

    public abstract void OnDeleteLastKey();
}

public class RoleNaviPathLineRenderer : RoleNaviPath
{
    [SerializeField] private LineRenderer wayPointRenderer;
    [SerializeField] private LineRenderer previewWayPoint;
    [SerializeField] private LineRenderer wayPointView;
    [SerializeField] private RoleNavDrawer NaviPointerDrawer;
    [SerializeField] private GenericPathEditorModule.Mode mode;

    /// <summary>
    /// Colliders along the grey line, used to insert keys by clicking.
    /// </summary>
    private RoleNaviPathPhysics linePhysica;
    /// <summary>
    /// The path shown in the grey view, and the one that Insert edits.
    /// </summary>
    private CharacterMotivate drawnGrey;
    /// <summary>
    /// Lifts every drawn point 0.25 units, so the lines sit above the key positions.
    /// </summary>
    private UnityEngine.Vector3 waypointoffset = new UnityEngine.Vector3(0, 0.25f, 0);
    /// <summary>
    /// Set by SetDirty and consumed by the next FixedUpdate.
    /// </summary>
    private bool isDirty;
    /// <summary>
    /// Set to the current frame count plus 10 whenever the grey view is drawn.
    /// </summary>
    private int drawThingsFrame;

    public int DrawthingsFrameCount
    {
        get { return drawThingsFrame; }
    }

    public bool Enabled_1
    {
        get { return wayPointRenderer.enabled; }
    }

    public bool Enabled_2
    {
        get { return previewWayPoint.enabled; }
    }

    public bool Enabled_3
    {
        get { return wayPointView.enabled; }
    }

    /// <summary>
    /// The order matters: the renderers and physics must exist before SetwayPointView(null) and
    /// Hide use them, and the drawer is created only if none is already attached.
    /// </summary>
    private void onCustomInstanceInit()
    {
        NaviPointerDrawer = gameObject.GetComponent<RoleNavDrawer>();
        wayPointRenderer = createRenderer(transform, "线路指示");
        previewWayPoint = createRenderer(transform, "预览线路", "blue");
        wayPointView = createRenderer(transform, "路点预览", "grey");
        linePhysica = gameObject.AddComponent<RoleNaviPathPhysics>();

        wayPointRenderer.positionCount = 0;
        previewWayPoint.positionCount = 0;
        // Besides emptying the grey view, this disables the path editor when the module singleton
        // exists.
        SetwayPointView(null);

        if (NaviPointerDrawer == null) { CreateDrawer(); }

        Hide();
    }

    /// <summary>
    /// Redraws when marked dirty or while UserInputUtility.Get(0) is true, and re-applies the
    /// preview rule that SetEditMode uses.
    /// </summary>
    private void FixedUpdate()
    {
        if (isDirty || UserInputUtility.Get(0))
        {
            isDirty = false;
            redraw();
            previewWayPoint.enabled = mode == GenericPathEditorModule.Mode.CreateNew;
        }
    }
    #region  implement interface ###############################################################################

    /// <summary>
    /// Detaches the path from the role's TransCtrl and shuts down the editors. It then passes
    /// Player.Seek at the current time to CoroutineProcessor.Begin with 0.2f.
    /// </summary>
    public override void OnDeleteLastKey()
    {
        Role.TransCtrl.Remove(Path);
        ContentEditor.Singleton.ShutdownAndClear();
        GenericPathEditorModule.Singleton.DisablePathEditor();
        CoroutineProcessor.Begin(() =>
        {
            Player.Seek(Player.Time.time);
        }, 0.2f, "", false);
        EvravelDebug.Log("Nav Path Editor Remove Last One");
    }

    /// <summary>
    /// The grey view is emptied through ClearMsg instead of being disabled, and the whole object is
    /// deactivated.
    /// </summary>
    public override void Hide()
    {
        wayPointRenderer.enabled = false;
        previewWayPoint.enabled = false;
        ClearMsg();
        gameObject.SetActive(false);
    }

    public override void Show()
    {
        wayPointRenderer.enabled = true;
        previewWayPoint.enabled = true;
        ClearMsg();
        gameObject.SetActive(true);
    }
    #endregion ################################################################################################
    /// <summary>
    /// The preview line is enabled only in CreateNew mode.
    /// </summary>
    public void SetEditMode(GenericPathEditorModule.Mode mode)
    {
        this.mode = mode;
        previewWayPoint.enabled = mode == GenericPathEditorModule.Mode.CreateNew;
    }

    /// <summary>
    /// Clears the grey line positions, colliders and agents, but leaves drawnGrey set.
    /// </summary>
    private void ClearMsg()
    {
        wayPointView.positionCount = 0;
        linePhysica?.Clear();
        NaviPointerDrawer?.RunClc();
    }

    private void CreateDrawer()
    {
        NaviPointerDrawer = gameObject.AddComponent<RoleNavDrawer>();
        NaviPointerDrawer.Init();
    }

    public override void SetDirty()
    {
        isDirty = true;
    }

    /// <summary>
    /// Fewer than two keys cannot form a segment, so the line is emptied. Example: three keys at y
    /// = 0 give three vertices at y = 0.25.
    /// </summary>
    private void redraw()
    {
        if (Path == null)
        {
            return;
        }

        if (KeyCount < 2)
        {
            wayPointRenderer.positionCount = 0;
            return;
        }

        Vector3[] verges = new Vector3[KeyCount];

        for (int index = 0; index < verges.Length; index++)
        {
            verges[index] = this[index].position + waypointoffset;
        }

        SetWayPointRenderer(verges);
    }

    /// <summary>
    /// 绘制指示线路, 连接各个站点
    /// </summary>
    /// <param name="points">各个点</param>
    private void SetWayPointRenderer(Vector3[] points)
    {
        wayPointRenderer.positionCount = points.Length;
        wayPointRenderer.SetPositions(points);
    }

    /// <summary>
    /// 绘制其他角色的连线
    /// </summary>
    /// <param name="points">点</param>
    private void SetwayPointView(Vector3[] points)
    {
        // An empty view also stops raycasting and disables the path editor.
        if (points == null || points.Length == 0)
        {
            wayPointView.positionCount = 0;
            linePhysica?.Clear();
            wayPointView.enabled = false;
            GenericPathEditorModule.Singleton?.DisablePathEditor();
            return;
        }

        EvravelDebug.TipsError("更新waypoints");
        drawThingsFrame = Time.frameCount + 10;
        wayPointView.enabled = true;
        wayPointView.positionCount = points.Length;
        wayPointView.SetPositions(points);
        // Colliders are built from the positions just set, so this call must follow SetPositions.
        linePhysica.UpdatePhysic(wayPointView);
    }

    /// <summary>
    /// The offset is added in place, so an array the caller passes directly is changed.
    /// </summary>
    public void UpdatePreview(params Vector3[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            points[i] += waypointoffset;
        }
        previewWayPoint.positionCount = points.Length;
        previewWayPoint.SetPositions(points);
    }

    /// <summary>
    /// Clears the grey view only when the argument is null or is the path being drawn; the agents
    /// are then rebuilt.
    /// </summary>
    internal void ClearDrawGrey(CharacterMotivate reference = null)
    {
        if (drawnGrey == reference || reference == null)
        {
            SetwayPointView(null);
            drawnGrey = null;
            NaviPointerDrawer.Refresh();
        }
    }

    /// <summary>
    /// Redraws the current grey path, as Insert does after adding a key.
    /// </summary>
    internal void DrawGrey()
    {
        if (drawnGrey != null)
        {
            Vector3[] vectors = new Vector3[drawnGrey.Keys.Count];

            for (int i = 0; i < vectors.Length; i++)
            {
                vectors[i] = this.drawnGrey.Keys[i].position + waypointoffset;
            }
            SetwayPointView(vectors);
        }
        else
        {
            EvravelDebug.TipsWarning("the grey is null and now to draw.");
        }
    }

    /// <summary>
    /// from and to are the ends of the clicked segment, and inserting at to places the key between
    /// them. The new key copies the rotation of the start key. Example: times 2 and 6 with the hit
    /// 1 unit from begin and 3 from after give m_time 0.25, so the time is 3.
    /// </summary>
    internal void Insert(int from, int to, RaycastHit hit)
    {
        var original = this.drawnGrey.Keys;
        var begin = original[from];
        var after = original[to];

        float m_time = computeMTime(begin.position, after.position, hit.point);
        var key = new RoleNaviPathKey()
        {
            position = hit.point,
            rotation = begin.rotation,
            time = begin.time + m_time * (after.time - begin.time)
        };

        // The version is bumped before the key list changes.
        drawnGrey.version++;
        drawnGrey.Keys.Insert(to, key);
        DrawGrey();
    }

    /// <summary>
    /// The fraction of the way from 'from', found by comparing distances: 0 at from and 1 at to.
    /// When both distances are zero it returns 0, which avoids dividing by zero.
    /// </summary>
    private float computeMTime(Vector3 from, Vector3 to, Vector3 center)
    {
        float a = Vector3.Distance(from, center);
        float b = Vector3.Distance(to, center);
        if (a == b && a == 0)
        {
            // 重合了, 离谱.
            return 0f;
        }
        return a / (a + b);
    }

    /// <summary>
    /// Sets the path before drawing and rebuilds the agents.
    /// </summary>
    internal void DrawGrey(CharacterMotivate reference)
    {
        this.drawnGrey = reference;
        this.NaviPointerDrawer.Refresh();

        Vector3[] vectors = new Vector3[reference.Keys.Count];

        for (int i = 0; i < vectors.Length; i++)
        {
            vectors[i] = reference.Keys[i].position + waypointoffset;
        }
        SetwayPointView(vectors);
    }

    /// <summary>
    /// The init step runs through Program.SafeRun, which receives an error message as its second
    /// argument.
    /// </summary>
    internal static RoleNaviPathLineRenderer CreateInstance()
    {
        var pather = new GameObject() { name = "角色线路预览器" }.AddComponent<RoleNaviPathLineRenderer>();
        Program.SafeRun(pather.onCustomInstanceInit, "安全运行的时候发生了错误");
        return pather;
    }

    /// <summary>
    /// The material name gets a space and the suffix when one is given. Example: "blue" loads
    /// "Materials/WayPointLinerenderer blue".
    /// </summary>
    static LineRenderer createRenderer(Transform parent, string name, string extend = "")
    {
        var o = new GameObject() { name = name };
        o.transform.SetParent(parent);
        o.transform.localPosition = Vector3.zero;
        var renderer = o.AddComponent<LineRenderer>();
        renderer.endWidth = 0.1f;
        renderer.startWidth = 0.1f;
        renderer.textureMode = LineTextureMode.Tile;
        renderer.material = ResMgr.Load<Material>("Materials/WayPointLinerenderer" + (string.IsNullOrEmpty(extend) ? "" : " " + extend));
        renderer.numCornerVertices = 5;
        renderer.numCapVertices = 6;
        return renderer;
    }

    internal ICollection<w2sRoleNavPointAgent> GetDrawnAgents()
    {
        return NaviPointerDrawer.GetDrawnAgents();
    }

    internal int IndexOf(w2sRoleNavPointAgent obj)
    {
        return NaviPointerDrawer.IndexOf(obj);
    }

    internal w2sRoleNavPointAgent GetAgentByKey(RoleNaviPathKey flag)
    {
        return NaviPointerDrawer.FindAgent(flag);
    }
}

/// <summary>
/// Has no equality override, so dictionaries match keys by reference.
/// </summary>
public class RoleNaviPathKey
{
    public float time;
    public Vector3 position;
    public Quaternion rotation;
}

[AddComponentMenu("__hide__/线路检测物理碰撞模块")]
public class RoleNaviPathPhysics : MonoBehaviour
{
    #region 数据结构及内部接口
    /// <summary>
    /// A pooled segment collider; IntersectRay tests only its own box.
    /// </summary>
    private class Node : VisionRaycastComponent<Node>, IRecyclable, IObjectPoolObject
    {
        private BoxCollider m_boxCollider;


        public BoxCollider BoxCollider
        {
            get
            {
                // Fetched on first use and cached.
                if (!m_boxCollider) { m_boxCollider = gameObject.RawComponent<BoxCollider>(); }
                return m_boxCollider;
            }
        }

        /// <summary>
        /// 开始的下标
        /// </summary>
        internal int StartIndex;

        /// <summary>
        /// 结束的下标
        /// </summary>
        internal int EndIndex;

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        public void OnInstantiate()
        {
            EvravelDebug.LogWarning("生成一个UIAgent的时候, 建议检查一下资源是否丢失或者状态是否正确");
        }

        /// <summary>
        /// Builds a wid by wid box as long as the segment, centered at its midpoint, with LookAt
        /// turning the box's z axis along the segment. Example: (0,0,0) to (0,0,4) with wid 0.1
        /// gives size (0.1, 0.1, 4) at (0,0,2).
        /// </summary>
        internal void SetNor(Vector3 start, Vector3 end, float wid)
        {
            Vector3 m_scale = end - start;
            Vector3 v3 = new Vector3(wid, wid, m_scale.magnitude);
            BoxCollider.size = v3;
            transform.position = (end + start) / 2;
            transform.LookAt(end);
        }

        public override bool IntersectRay(Ray ray, out RaycastHit hitinfo)
        {
            return BoxCollider.Raycast(ray, out hitinfo, Mathf.Infinity);
        }
    }

    private class DataStruct : UIPanelDataStruct<Node>
    {

    }
    #endregion

    private DataStruct ds = new DataStruct();
    /// <summary>
    /// Turned on by UpdatePhysic and off by Clear; it gates the per-frame raycast.
    /// </summary>
    private bool activeCastTool;
    /// <summary>
    /// Records that the "addagent" cursor was turned on, so it is turned off only once.
    /// </summary>
    private bool activeCursorGraphic;

    private void Awake()
    {
        // The template is a child of this object and stays inactive.
        ds.prefab = createPrefab();
        ds.prefab.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (activeCastTool)
        {
            runRaycastDetails();
        }
    }

    /// <summary>
    /// The first segment hit wins and the method returns. If an agent is already hit, no cursor is
    /// shown and no key is inserted, but the cursor is still not cleared. The cursor is cleared
    /// only when no segment is hit.
    /// </summary>
    private void runRaycastDetails()
    {
        Ray ray = Editor.CameraModule.SceneViewPortToRay;
        foreach (var item in ds.alreadyDisplay)
        {
            if (item.IntersectRay(ray, out var hit))
            {
                if (!w2sRoleNavPointAgent.AnyItemHited)
                {
                    activeCursorGraphic = true;
                    GlobalCanvas.CursorGraphic.SetActive("addagent");
                    if (UserInputUtility.GetDown(0))
                    {
                        GenericPathEditorModule.RoleRenderer.Insert(item.StartIndex, item.EndIndex, hit);
                    }
                }

                return;
            }
        }

        if (activeCursorGraphic)
        {
            GlobalCanvas.CursorGraphic.SetDeActive("addagent");
            activeCursorGraphic = false;
        }
    }

    private Node createPrefab()
    {
        var o = new GameObject("[Node_PHYSIC] prefab");
        o.transform.SetParent(transform);
        return o.AddComponent<Node>();
    }

    /// <summary>
    /// Stops raycasting and returns every node to the pool.
    /// </summary>
    internal void Clear()
    {
        activeCastTool = false;
        ds.ClearAlreadyDisplay();
    }

    /// <summary>
    /// Creates one node for each pair of consecutive points, using the line's start width as the
    /// box thickness. Example: 4 points give nodes 0-1, 1-2 and 2-3.
    /// </summary>
    internal void UpdatePhysic(LineRenderer line)
    {
        EvravelDebug.LogError("update physics.");
        activeCastTool = true;
        ds.ClearAlreadyDisplay();
        int count = line.positionCount;
        float lw = line.startWidth;

        for (int i = 0; i < count - 1; i++)
        {
            var v0 = line.GetPosition(i);
            var v1 = line.GetPosition(i + 1);
            Node item = ds.GetT();
            item.name = string.Format("[NodePhy] {0}-{1}", i, i + 1);
            item.StartIndex = i;
            item.EndIndex = i + 1;
            ds.alreadyDisplay.Add(item);
            item.Prepare();
            item.SetNor(v0, v1, lw);
        }
    }
}
