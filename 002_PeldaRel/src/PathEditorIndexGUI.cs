/*
 * PathEditorIndexGUI keeps one pooled label for each active nav point agent. Each frame it
 * compares GenericPathEditorModule's active agents with its map, recycles labels whose agents are
 * gone, binds pooled labels to new agents, then refreshes every displayed label.
 * PathEditorIndexItem shows the index the module reports and is placed by projecting a point above
 * its agent through the editor camera. RoleNavDrawer clones one agent per key of the active path
 * from prefabs loaded in Init, reuses agents by key, and attaches a rotate handle to the last
 * key's agent. Awake must run before SetActive or Activated, since both read the static singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel;
using PeldaRel.UI;
using static PeldaRelEditor;
using PathEditorStatic = PeldaRel.PathEditor.GenericPathEditorModule;

/// <summary>
/// 展示序号的UI面板
/// 此类依赖于PathEditorStatic
/// </summary>
public class PathEditorIndexGUI : RectMonoBehaviour
{
    /// <summary>
    /// Label pool: GetT hands out a label, recycled labels are pushed onto freeToUse, and shown
    /// ones are kept in alreadyDisplay.
    /// </summary>
    [SerializeField] private DataStruct ds;

    /// <summary>
    /// Set in Awake, so the instance that woke last is the one the static members use.
    /// </summary>
    private static PathEditorIndexGUI singleton;

    /// <summary>
    /// Agent to label; its keys are exactly the agents that currently own a label.
    /// </summary>
    private Dictionary<w2sRoleNavPointAgent, PathEditorIndexItem> map = new Dictionary<w2sRoleNavPointAgent, PathEditorIndexItem>();

    [Serializable]
    private class DataStruct : UIPanelDataStruct<PathEditorIndexItem>
    {

    }

    /// <summary>
    /// False when no instance has awoken, when it was destroyed, or when it is inactive in the
    /// hierarchy.
    /// </summary>
    public static bool Activated { get => singleton && singleton.gameObject.activeInHierarchy; }

    protected override void Awake()
    {
        singleton = this;
    }

    protected override void Start()
    {
        // The panel starts hidden and appears only through SetActive; the template prefab is kept
        // inactive so only pooled copies show.
        gameObject.SetActive(false);
        ds.prefab.gameObject.SetActive(false);
    }

    private void Update()
    {
        List<w2sRoleNavPointAgent> items = PathEditorStatic.GetActivedAgents();
        // A copy of the keys, so map can be changed inside the removal loop below.
        List<w2sRoleNavPointAgent> calceledItems = new List<w2sRoleNavPointAgent>(map.Keys);
        // Mapped agents no longer active. Example: map holds {A, B} and the active list is [B, C],
        // so toDel is [A] and the next line trims items to [C].
        List<w2sRoleNavPointAgent> toDel = calceledItems.FindAll((obj) => !items.Contains(obj));
        items.RemoveAll(calceledItems.Contains);

        // Each vanished agent's label is hidden and returned to the pool before its map entry is
        // dropped.
        foreach (var agent in toDel)
        {
            PathEditorIndexItem item = map[agent];
            ds.alreadyDisplay.Remove(item);
            item.Recycle();
            ds.freeToUse.Push(item);
            map.Remove(agent);
        }

        // Only agents without a label reach this loop, so no agent is added to map twice.
        foreach (var item in items)
        {
            PathEditorIndexItem one = ds.GetT();
            ds.alreadyDisplay.Add(one);
            one.Prepare();
            one.bind(item);
            map.Add(item, one);
        }

        // Refreshes new and old labels alike; a label hidden by Refresh stays in alreadyDisplay
        // and is reactivated here once it is visible again.
        foreach (var item in ds.alreadyDisplay)
        {
            item.Refresh();
        }
    }

    protected override void OnDisable()
    {
        // Clears the hovered agent, marking its material dirty first so it can redraw without the
        // hover state.
        w2sRoleNavPointAgent.PointerHited?.SetMatDirty();
        w2sRoleNavPointAgent.PointerHited = null;
    }

    /// <summary>
    /// Throws a NullReferenceException if no instance has awoken.
    /// </summary>
    internal static void SetActive()
    {
        singleton.gameObject.SetActive(true);
    }

    internal static int GetIndexOf(w2sRoleNavPointAgent obj)
    {
        return PathEditorStatic.IndexOf(obj);
    }
}

/// <summary>
/// 展示性的UI
/// </summary>
/// <remarks>
/// 只有在路线编辑的时候开启.
/// </remarks>
public class PathEditorIndexItem : RectMonoBehaviour, PeldaRel.IObjectPoolObject
{
    [SerializeField] private UnityEngine.UI.Text indexLabel;

    /// <summary>
    /// Pool hooks: Prepare shows the label when it is handed out, and Recycle hides it when it is
    /// returned.
    /// </summary>
    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    internal void bind(w2sRoleNavPointAgent item)
    {
        ActiveItem = item;
    }

    /// <summary>
    /// Set by bind; Refresh reads it, so bind must come before the first Refresh.
    /// </summary>
    public w2sRoleNavPointAgent ActiveItem { get; private set; }

    /// <summary>
    /// Updates the text, position and visibility from the bound agent every frame while the label
    /// is displayed.
    /// </summary>
    internal void Refresh()
    {
        indexLabel.text = PathEditorIndexGUI.GetIndexOf(ActiveItem).ToString();
        var worldp = ActiveItem.transform.position;
        // One unit above the agent, so the label floats over the marker instead of covering it.
        worldp += Vector3.up;
        Vector3 pos = Editor.CameraModule.EditorCamera.WorldToScreenPoint(worldp);
        var proper = GetRelativePosition(pos);
        Rect.anchoredPosition = proper;
        // The screen point's z is its depth in front of the camera; points at or behind the camera
        // get z <= 0 and hide the label.
        bool big_than_zero = pos.z > 0.01f;
        bool visibal = big_than_zero && !objectOutsideFrame(proper);
        gameObject.SetActive(visibal);
    }

    internal static Vector2 GetRelativePosition(Vector2 p)
    {
        EvravelDebug.LogError("获取点到屏幕空间的为止");
        return Vector2.zero;
    }

    internal static bool objectOutsideFrame(Vector2 anchoredPosition)
    {
        EvravelDebug.LogError("获取点到屏幕空间的为止");
        return false;
    }

    public void OnInstantiate()
    {
        EvravelDebug.NotImplementedException();
    }
}

/// <summary>
/// Init must be called before Update creates agents, because createInstance clones agentPrefab.
/// </summary>
public class RoleNavDrawer : MonoBehaviour
{
    [SerializeField] private w2sRoleNavPointAgent agentPrefab;
    [SerializeField] private w2sRoleNavPointAgentSelfRotate agentPrefab2;

    /// <summary>
    /// Resource paths that ResMgr loads in Init for the agent and rotate-handle templates.
    /// </summary>
    private string path = "Prefabs/naviPathAgent";
    private string path_rotatable = "Prefabs/RotateAgentEndPoint";

    /// <summary>
    /// Path key to drawn agent. Keys are compared by reference, since RoleNaviPathKey does not
    /// override equality.
    /// </summary>
    [SerializeField] private Dictionary<RoleNaviPathKey, w2sRoleNavPointAgent> navMap = new Dictionary<RoleNaviPathKey, w2sRoleNavPointAgent>();
    /// <summary>
    /// The rotate handle attached most recently; it is destroyed before a new handle is made.
    /// </summary>
    private w2sRoleNavPointAgentSelfRotate lastMark;


    /// <summary>
    /// The keys of the editor's active path, or null when no path is active.
    /// </summary>
    [SerializeField]
    private CharacterMotivate navRole
    {
        get { return Editor.RolePathModule.ActivePath?.Path; }
    }

    public void Init()
    {
        // The loaded prefab is instantiated and disabled, so the inactive copy serves as a
        // template and createInstance activates each clone.
        GameObject o = ResMgr.Load<GameObject>(path);
        var instant = UnityEngine.Object.Instantiate(o);
        agentPrefab = instant.RawComponent<w2sRoleNavPointAgent>();
        agentPrefab.name = o.name;
        agentPrefab.gameObject.SetActive(false);

        var o2 = ResMgr.Load<GameObject>(path_rotatable);
        agentPrefab2 = UnityEngine.Object.Instantiate(o2).RawComponent<w2sRoleNavPointAgentSelfRotate>();
        agentPrefab2.name = o.name + " 2";
        agentPrefab2.gameObject.SetActive(false);

        EvravelDebug.Tips("线路指示器,预制加载完毕.");
    }

    private void Update()
    {
        // Agents are synced only while a path is active.
        if (navRole != null)
        {
            UpdateAgentMapping();
        }
        else
        {
            EvravelDebug.Tips("11110000", "#DD1");
        }
    }

    internal void Refresh()
    {
        // Destroys every agent; the next Update recreates them from the current keys.
        this.RunClc();
    }

    public void RunClc()
    {
        foreach (var item in navMap)
        {
            GameObject.Destroy(item.Value.gameObject);
        }
        navMap.Clear();
    }

    private void UpdateAgentMapping()
    {
        // Agent numbers start at one. Example: keys [k0, k1, k2] get indices 1, 2 and 3, and k2 is
        // the last key.
        for (int i = 0; i < navRole.Keys.Count; i++)
        {
            bool isLast = i == navRole.Keys.Count - 1;
            int j = i + 1;
            var key = navRole.Keys[i];
            if (navMap.ContainsKey(key) == true)
            {
                navMap[key].SetIndex(j);
            }
            else
            {
                var instance = createInstance();
                instance.SetKey(key);
                instance.SetIndex(j);
                navMap.Add(key, instance);
            }

            // Only the last key's agent gets a rotate handle, found by its child name
            // "rotateHandle".
            if (isLast)
            {
                // 进入到最后一个了, 那么就开始遍历是否存在命名rotateHandle的子物体, 若是不存在, 那么就需要生成一个.
                var agent = navMap[key];
                var att = agent.transform.Find("rotateHandle");
                if (!att)
                {
                    try
                    {
                        // The previous handle is destroyed first, so it does not remain on an
                        // agent that is no longer last; any exception from the destroy is
                        // swallowed.
                        if (lastMark) { GameObject.DestroyImmediate(lastMark.gameObject); lastMark = null; }
                    }
                    catch { }

                    var newInstan = UnityEngine.Object.Instantiate(agentPrefab2);
                    newInstan.name = "rotateHandle";
                    newInstan.transform.SetParent(agent.transform);
                    newInstan.gameObject.SetActive(true);
                    // Resets the local pose so the handle sits exactly on its agent.
                    newInstan.transform.localPosition = Vector3.zero;
                    newInstan.transform.localRotation = Quaternion.identity;
                    lastMark = newInstan;
                    agent.SetRotateHandle(newInstan);
                }
            }
        }
    }

    /// <summary>
    /// Each clone is parented under this drawer and records the drawer as its Parent.
    /// </summary>
    private w2sRoleNavPointAgent createInstance()
    {
        EvravelDebug.Tips("create a agent.", "red");
        var contact = UnityEngine.Object.Instantiate<w2sRoleNavPointAgent>(agentPrefab);
        contact.Parent = this;
        contact.transform.SetParent(transform);
        contact.gameObject.SetActive(true);
        return contact;
    }

    internal ICollection<w2sRoleNavPointAgent> GetDrawnAgents()
    {
        // A live view of the map's values; it changes when agents are added or cleared.
        return navMap.Values;
    }

    internal w2sRoleNavPointAgent FindAgent(RoleNaviPathKey key)
    {
        if (navMap != null && navMap.ContainsKey(key))
        {
            return this.navMap[key];
        }
        return null;
    }

    /// <summary>
    /// The display index is one more than the index GetIndexOfAgent reports.
    /// </summary>
    internal int IndexOf(w2sRoleNavPointAgent obj)
    {
        return obj.GetIndexOfAgent() + 1;
    }

    /// <summary>
    /// Returns false without changes when no selection is active. Otherwise it bumps the path
    /// version and removes the key. When no keys remain, the module's OnDeleteLastAgent takes over
    /// and the redraw steps are skipped.
    /// </summary>
    internal bool Delete(w2sRoleNavPointAgent agent)
    {
        if (ContentEditor.Singleton.Selection?.CurrentActive)
        {
            navRole.version++;
            navRole.Keys.Remove(agent.Reference);
            if (navRole.Keys.Count == 0)
            {
                // 最后一个的时候，会发生这个状况.  导致不删除这个线路.在路线需要删除。降低复杂度
                PathEditorStatic.Singleton.OnDeleteLastAgent();
                return true;
            }
            print("remove an agent..");
            PathEditorStatic.UpdateGrey();
            ContentEditor.Singleton.Selection.CurrentActive?.SetDirty();
            // Rebuilds all agents so the remaining keys are renumbered.
            Refresh();
            return true;
        }
        return false;
    }
}
