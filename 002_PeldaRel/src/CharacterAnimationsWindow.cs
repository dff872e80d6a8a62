/*
 * Runs an animation picker for a character and renders a live preview of the chosen motion. When
 * the window opens, it lists the role's motion names as pooled entries, parses each name into a
 * group, a middle label and a trailing priority, and builds one group toggle per distinct group.
 * Keyword and group changes only raise flags, and Update applies them later in one pass. Hovering
 * an entry for half a second, or selecting it, plays the motion on a cloned role that
 * VisionRuntimePreview renders into a texture. Ok then passes the last played motion to the
 * callback, or adds it to the role when there is no callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.UI;
using System.Text.RegularExpressions;
using static PeldaRelEditor;
using System.Text;
using PeldaRel;
using YamlDotNet.Serialization;

/// <summary>
/// Window component; init_customScripts must run before RenewAnimate, because it creates ds and
/// wires every listener.
/// </summary>
[AddComponentMenu("魅演3D/动画大师/角色动画窗口")]
public class CharacterAnimationsWindow : RectMonoBehaviour
{
    /// <summary>
    /// Parsed form of one motion string: group is the text before the first '-', name is the middle
    /// segments joined by '-', priority is the last segment as an int, and animateName is the raw
    /// string passed to PlayState.
    /// </summary>
    internal class chilInfo
    {
        public string group;
        public string name;
        public int priority;
        public string animateName;
    }
    /// <summary>
    /// Pool and display list of entry items; its visibility check accepts every entry.
    /// </summary>
    [Serializable]
    class DataStruct : UIPanelDataStruct<CharacterAnimationsWindow_AnimateLi>
    {
        protected override Func<CharacterAnimationsWindow_AnimateLi, bool> checkInVisibleMethod => obj => true;
    }

    #region UnityField
    /// <summary>
    /// Pixels scrolled per unit of mouse wheel input; Update subtracts wheel × Speed from offset.
    /// </summary>
    [SerializeField]
    float Speed = 1000;
    [SerializeField]
    Button Close;
    [SerializeField]
    Button Cancel;
    [SerializeField]
    Button Ok;

    [SerializeField]
    CharacterAnimationsWindow_AnimateLi prefab;
    [SerializeField]
    RawImage preview;
    [SerializeField]
    VisionSearchField searchField;


    [SerializeField]
    Scrollbar Scroll;
    [SerializeField]
    GridLayoutGroup Layout;

    /// <summary>
    /// Template toggle that is hidden at init; its parent holds the cloned group toggles, and
    /// GetActiveToggleName searches that parent.
    /// </summary>
    [SerializeField] Toggle groupFilterPrefab;
    [SerializeField] RectTransform textDisplayRect;
    [SerializeField] Text textNameField;
    [NonSerialized] DataStruct ds;
    [NonSerialized] CharacterBehaviour characterBehaviour;
    /// <summary>
    /// Clone of the role shown in the preview; it is set by setOn and cleared by Ev_Close.
    /// </summary>
    [NonSerialized] GameObject previewRoot;
    private List<Toggle> groups = new List<Toggle>();
    #endregion

    #region Field
    /// <summary>
    /// Current scroll distance in pixels, equal to scrollbar value × Scrollable, applied as
    /// negative top padding of the grid.
    /// </summary>
    float offset;
    /// <summary>
    /// Content height minus viewport height in pixels; zero or less means every visible entry fits.
    /// </summary>
    int Scrollable;
    public bool ScrollRangeHover { get; private set; }
    bool isInit = false;
    /// <summary>
    /// Raised by event handlers and consumed once in Update, so several changes within one frame
    /// cause a single refilter.
    /// </summary>
    bool isKeywordFilterChanged = false;
    private Action ondisableCallback;
    /// <summary>
    /// Group toggle currently painted with the highlighted colours.
    /// </summary>
    private Toggle isOnToggle;
    /// <summary>
    /// Entry whose background box is shown as the selection mark.
    /// </summary>
    internal CharacterAnimationsWindow_AnimateLi isSelectedAnimateLi;

    /// <summary>
    /// 当前激活的动作
    /// </summary>
    string activeMotion;
    private bool isGroupChanged;
    private List<chilInfo> childrenInfo = new List<chilInfo>();
    private bool draggable = true;
    internal static CharacterAnimationsWindow singleton;
    #endregion
    #region Property
    /// <summary>
    /// Set on every opening by setOn; if non-null, Ok invokes it with activeMotion and then drops
    /// it, instead of adding the motion to the role.
    /// </summary>
    public Action<string> CallBack { get; private set; }

    #endregion

    #region Method
    /// <summary>
    /// Hides both templates, creates the pool, and wires search and buttons. It then closes with
    /// false, so the window starts hidden without reading characterBehaviour or invoking a
    /// callback.
    /// </summary>
    internal void init_customScripts()
    {
        groupFilterPrefab.gameObject.SetActive(false);
        ds = new DataStruct();
        ds.prefab = prefab;
        prefab.gameObject.SetActive(false);
        searchField.OnKeyWordChanged.AddListener(applyFilters);
        Init();
        singleton = this;
        Ev_Close(false);

    }

    private void Update()
    {
        if (Scrollable < 0)
        {
            Scroll.gameObject.SetActive(false);
        }
        if (ScrollRangeHover)
        {
            // Example: offset 200, wheel 0.1 and Speed 1000 give target 100; with Scrollable 400,
            // the scrollbar value becomes 0.25, and its change listener writes offset back as 100.
            var target = offset - UserInputUtility.GetMouseWheel() * Speed;
            if (Scrollable == 0)
            {

            }
            else
            {
                // Clamp01 keeps the padding between the top and bottom of the content.
                Scroll.value = Mathf.Clamp01(target / Scrollable);

            }
        }
        // A group change is folded into the keyword flag, so group and keyword filters are
        // reapplied together.
        if (isGroupChanged)
        {
            isKeywordFilterChanged = true;
            isGroupChanged = false;
        }
        if (isKeywordFilterChanged)
        {
            var group = GetActiveToggleName();
            var kw = searchField.Keyword;
            isKeywordFilterChanged = false;
            // Each displayed entry shows or hides itself; the scroll height is then recomputed
            // from the still-active entries, and the view returns to the top.
            foreach (var item in ds.alreadyDisplay)
            {
                item.MatchKeyword(kw, group);
            }
            UpdateAnimationsViewInfo();
            Scroll.value = 0;
        }
    }
    CharacterAnimationsWindow_AnimateLi last_hover;
    float last_hover_time = 0;
    const float hover_time_limit = .5f;
    /// <summary>
    /// Schedules a check 0.5 s after the pointer enters. The motion plays only if last_hover still
    /// holds this entry, so leaving or moving to another entry in the meantime cancels it.
    /// </summary>
    public void AnimationHoverEnter(CharacterAnimationsWindow_AnimateLi obj)
    {
        last_hover = obj;
        last_hover_time = Time.time;
        CoroutineProcessor.Begin(() =>
        {
            if (last_hover == obj)
            {
                ActAnimate(obj.Info.animateName, OptimizeAnimationName(obj.Info.name));
            }
        }, hover_time_limit);
    }
    public void AnimationHoverExit(CharacterAnimationsWindow_AnimateLi obj)
    {
        // Reference check, so leaving an old entry does not cancel a hover that has already moved
        // to a new one.
        if (ReferenceEquals(obj, last_hover))
        {
            last_hover = null;
        }
    }

    /// <summary>
    /// Clearing last_hover stops any pending hover preview; the onclose action is run once and then
    /// dropped.
    /// </summary>
    protected override void OnDisable()
    {
        last_hover = null;
        base.OnDisable();
        ondisableCallback?.Invoke();
        ondisableCallback = null;
    }

    /// <summary>
    /// value true means confirm. The steps run in order: deliver the result, release the preview
    /// clone, hide the window, and reset the group and entry selection.
    /// </summary>
    public void Ev_Close(bool value)
    {
        if (value)
        {

            if ((CallBack != null))
            {
                CallBack?.Invoke(activeMotion);
                CallBack = null;
            }
            else
            {
                characterBehaviour.AnimCtrl.AddMotion(activeMotion);//动画激活的时候的值
            }

        }
        if (previewRoot)
        {
            previewRoot = null;
            // Destroys the preview object held by VisionRuntimePreview, which is the clone made in
            // setOn.
            FindObjectOfType<VisionRuntimePreview>().clear();
        }
        gameObject.SetActive(false);
        isOnToggle = null;
        isSelectedAnimateLi?.backgroundBox.gameObject.SetActive(false);
        isSelectedAnimateLi = null;
    }

    /// <summary>
    /// Wheel scrolling is enabled on hover only when the content overflows the viewport.
    /// </summary>
    public void Ev_MouseHoverStateChange(bool v)
    {
        draggable = false;
        if (Scrollable > 0)
        {
            ScrollRangeHover = v;
        }
        draggable = true;
    }

    /// <summary>
    /// Has no effect until setOn has created previewRoot. It plays the state on the clone, records
    /// it as the motion Ok will return, and widens the label to the text width plus 10 px.
    /// </summary>
    public void ActAnimate(string anim, string displayName)
    {
        if (previewRoot)
        {
            previewRoot.GetComponent<CharacterBehaviour>().PlayState(anim);
            activeMotion = anim;
            textNameField.text = displayName;
            var w = textNameField.preferredWidth;
            textDisplayRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                w + 10);
        }
    }

    /// <summary>
    /// 重画动作窗口
    /// </summary>
    /// <param name="role">操作的角色</param>
    /// <param name="onclose">关闭时的回调</param>
    /// <param name="callback">回调</param>
    public void RenewAnimate(CharacterBehaviour role, Action onclose, Action<string> callback = null)
    {
        // Stored so OnDisable runs it once; the empty motion makes setOn fall back to the role's
        // first motion.
        ondisableCallback = onclose;
        RenewAnimate(role, callback, "");
    }
    /// <summary>
    /// The window's opening entry point; every opening goes through setOn.
    /// </summary>
    public void RenewAnimate(CharacterBehaviour role, Action<string> callback = null, string activeMotion = "")
    {

        setOn(role, callback, activeMotion);
    }
    /// <summary>
    /// The isInit guard keeps repeated calls from adding duplicate listeners; Close and Cancel both
    /// discard, and Ok confirms.
    /// </summary>
    void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        Scroll.onValueChanged.AddListener(ScrollValueChanged);
        Close.onClick.AddListener(() =>
        {
            Ev_Close(false);
        });
        Cancel.onClick.AddListener(() =>
        {
            Ev_Close(false);
        });
        Ok.onClick.AddListener(() =>
        {
            Ev_Close(true);
        });
    }
    /// <summary>
    /// 返回被激活的按钮组
    /// </summary>
    /// <returns></returns>
    string GetActiveToggleName()
    {
        // Only active toggles are searched, so the hidden template is skipped. The "全部" toggle is
        // named "", so choosing it returns an empty string, which entries treat as no group
        // filter.
        var toggle = groupFilterPrefab.transform.parent.GetComponentsInChildren<Toggle>(false)
            .Where(toggle => toggle.isOn).FirstOrDefault();
        return toggle?.name;
    }

    /// <summary>
    /// Only raises the flag; the filtering itself is deferred to Update.
    /// </summary>
    void applyFilters(string arg0)
    {
        isKeywordFilterChanged = true;
    }

    void ScrollValueChanged(float scrollbarValue)
    {
        // Skipped while draggable is false; otherwise the scrollbar position is turned into a
        // pixel offset.
        if (draggable)
        {
            offset = scrollbarValue * Scrollable;
            UpdateLayout();
        }
    }

    /// <summary>
    /// Scrolls by moving the grid's top padding up; for example, offset 120 gives padding.top -120.
    /// The layout is then marked for rebuild so the cells reposition.
    /// </summary>
    void UpdateLayout()
    {
        var padding = Layout.padding;
        padding.top = -(int)offset;
        Layout.padding = padding;

        LayoutRebuilder.MarkLayoutForRebuild((Layout.transform as RectTransform));
    }

    /// <summary>
    /// Steps in order: pick the default motion, store the callback, clear the search, bring the
    /// window to the front and show it, rebuild the list, then clone the role, render it at the
    /// preview rect's size and play the initial motion.
    /// </summary>
    void setOn(CharacterBehaviour role, Action<string> callback, string motion)
    {
        if (string.IsNullOrEmpty(motion))
        {
            //动作为空，启用默认的动作
            motion = role.Motions[0];
        }
        CallBack = callback;
        searchField.Clear();
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        GlobalCanvas.SetGreyBackgroundActive(true);

        characterBehaviour = role;
        RedrawPanel();
        var previewCache = FindObjectOfType<VisionRuntimePreview>();
        var rt = preview.rectTransform;

        Program.SafeRun(tryReleaseTex, "安全运行的时候发生了错误");
        var ch = Editor.RoleCenter.ClonePreview(characterBehaviour);
        previewRoot = ch.gameObject;
        preview.texture = previewCache.SetOn(previewRoot, (int)rt.rect.width, (int)rt.rect.height);
        var cb = previewRoot.RawComponent<CharacterBehaviour>();
        // Sets MarkAsDestroyed on the clone's CharacterBehaviour before the first motion is
        // played.
        cb.MarkAsDestroyed = true;
        ActAnimate(motion, "当前动画");
    }
    private void tryReleaseTex()
    {
        var _texture = preview.texture;
        if (_texture != null)
        {
        }
    }
    void RedrawPanel()
    {
        RedrawPreview();
        RedrawList();
    }
    /// <summary>
    /// Names are sorted alphabetically, then re-sorted by descending priority. Every entry is taken
    /// from the pool and appended in that order, and group toggles and the scroll size are rebuilt
    /// afterwards.
    /// </summary>
    void RedrawList()
    {
        ds.ClearAlreadyDisplay();
        childrenInfo.Clear();
        var animlist = new List<string>(characterBehaviour.Motions);
        animlist.Sort();
        var animsetdefs = animlist.Select(anim_str => GetAnimSet(anim_str)).ToList();
        animsetdefs.Sort(SortAnimSetByOrder);
        for (int i = 0, iCount = animsetdefs.Count; i < iCount; i++)
        {
            var set = animsetdefs[i];
            var li = ds.GetT();
            li.Prepare();
            ds.alreadyDisplay.Add(li);
            var anim_str = set.content;
            string displayName = "";
            // Example: "行走-慢速-3" has needSplit set with splitresult ["慢速"], so the label is "慢速";
            // SetInfo later replaces this text with OptimizeAnimationName of the parsed name.
            if (set.needSplit)
            {
                displayName = string.Join("-", set.splitresult);
            }
            else
            {
                displayName = OptimizeAnimationName(anim_str);
            }
            li.SetAnimate(this, displayName, anim_str);
            li.transform.SetAsLastSibling();

            var item = CreateChildInfo(set);
            childrenInfo.Add(item);
            li.SetInfo(item);
        }
        UpdateGroupInfo();
        UpdateAnimationsViewInfo();
    }




    /// <summary>
    /// Translates the name, deletes "-digits", deletes runs of non-digits ending in '-', removes
    /// "男性" and the first "表" with the character after it, then trims. Example: "站立-待机-2" is kept
    /// as is by the translation, becomes "站立-待机", then "待机".
    /// </summary>
    internal string OptimizeAnimationName(string originName)
    {
        var translated = CharacterAnimationsWindow_AnimateLi.GetTranslateCH(originName);

        //一些已知的动作类型
        var regex = @"-\d+";
        translated = System.Text.RegularExpressions.Regex.Replace(translated, regex, "");

        regex = @"\D+-";
        translated = System.Text.RegularExpressions.Regex.Replace(translated, regex, "");

        if (translated.Contains("男性"))
        {
            translated = translated.Replace("男性", "");
        }

        if (translated.Contains("表"))
        {
            var index = translated.IndexOf("表");
            // This removes "表" together with the character after it, if there is one.
            translated = translated.Remove(index, Math.Min(2, translated.Length - index));
        }
        return translated.Trim();
    }

    private int SortAnimSetByOrder(
        (string group, string[] splitresult, int priority, bool needSplit, string content) x,
        (string group, string[] splitresult, int priority, bool needSplit, string content) y)
    {
        // Negated comparison puts higher priority first, so 5 sorts before 2.
        return -x.priority.CompareTo(y.priority);
    }

    (string group, string[] splitresult, int priority, bool needSplit, string content) GetAnimSet(string content)
    {
        // Examples: "跑-1" gives group "跑", priority 1 and label " 未知"; "idle" fails int.Parse and
        // lands in "其他"; "5" parses but new string[-1] throws, so it also lands in "其他". An empty
        // name gets group "无".
        if (string.IsNullOrEmpty(content))
        {
            return ("无", new[] { "无" }, 0, false, content);
        }
        string group = "其他";
        string[] splitresult = new[] { "" };
        int priority = 0;
        bool needSplit = false;
        try
        {
            var read = content.Split('-');
            group = read[0];
            priority = int.Parse(read[read.Length - 1]);
            splitresult = new string[read.Length - 2];
            if (splitresult.Length == 0)
            {
                splitresult = new string[] { " 未知" };
            }
            else
            {
                for (int i = 0; i < splitresult.Length; i++)
                {
                    splitresult[i] = read[i + 1];
                }
            }
            needSplit = true;
        }
        catch
        {
            return ("其他", new[] { content }, 0, false, content);
        }

        return (group, splitresult, priority, needSplit, content);
    }
    /// <summary>
    /// Destroys the previous toggles, then creates "全部" plus one toggle per distinct group in list
    /// order. Turning "全部" on fires invokeGroupIfact when the value changes, which also queues a
    /// refilter.
    /// </summary>
    void UpdateGroupInfo()
    {
        var infos = CollectAllGroups(childrenInfo.ToArray());
        var groupfilters_del = new List<Toggle>(groups);
        groups.Clear();
        foreach (var item in groupfilters_del)
        {
            Destroy(item.gameObject);
        }
        var all = InstantiateGroup("全部");
        all.name = "";
        groups.Add(all);
        var hash_set = new List<string>();
        foreach (var item in infos)
        {
            if (!hash_set.Contains(item))
            {
                hash_set.Add(item);
                groups.Add(InstantiateGroup(item));
            }
        }
        isOnToggle = all;
        all.isOn = true;
    }

    /// <summary>
    /// Clones the template beside it; the toggle's name is the group value that GetActiveToggleName
    /// returns.
    /// </summary>
    private Toggle InstantiateGroup(string group)
    {
        var toggle = UnityEngine.Object.Instantiate<Toggle>(groupFilterPrefab,
            groupFilterPrefab.transform.parent);
        toggle.name = group;
        toggle.onValueChanged.AddListener(invokeGroupIfact);
        toggle.transform.GetComponentInChildren<Text>().text = group;
        toggle.gameObject.SetActive(true);

        return toggle;
    }

    /// <summary>
    /// Runs for every toggle value change, both for the one turning off and the one turning on. It
    /// repaints the previously highlighted toggle with the normal colours and white text, then
    /// highlights the first toggle that is on, in blue. If no toggle is on, isOnToggle is kept.
    /// </summary>
    private void invokeGroupIfact(bool arg0)
    {
        isGroupChanged = true;
        if (isOnToggle != null)
        {
            ColorBlock nomal = new ColorBlock()
            {
                normalColor = new Color(0.17f, 0.18f, 0.18f, 1),

                highlightedColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰
                pressedColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰
                selectedColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰


                colorMultiplier = 1,
            };
            isOnToggle.colors = nomal;
            isOnToggle.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);

            var nextOnToggle = UpdateIsOnToggle();
            if (nextOnToggle == null)
            {
                return;
            }
            isOnToggle = nextOnToggle;

            ColorBlock higy = new ColorBlock()
            {
                normalColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰

                highlightedColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰
                pressedColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰
                selectedColor = new Color(0.11f, 0.17f, 0.22f, 1),//黑灰

                colorMultiplier = 1,
            };
            isOnToggle.colors = higy;
            isOnToggle.GetComponentInChildren<Text>().color = new Color(0.01f, 0.58f, 1f, 1);//蓝
        }
    }

    /// <summary>
    /// Returns the first toggle in creation order that is on, or null.
    /// </summary>
    Toggle UpdateIsOnToggle()
    {
        foreach (var st in groups)
        {
            if (st.isOn)
            {
                return st;
            }
        }
        return null;
    }

    /// <summary>
    /// For names that failed to parse, splitresult holds the whole content, so name equals
    /// animateName.
    /// </summary>
    chilInfo CreateChildInfo((string group, string[] splitresult, int priority, bool needSplit, string content) set)
    {
        var animatename = set.content;
        var name = string.Join("-", set.splitresult);
        var priority = set.priority;
        return new chilInfo
        {
            animateName = animatename,
            name = name,
            group = set.group,
            priority = priority,
        };
    }

    /// <summary>
    /// Duplicates are kept; UpdateGroupInfo removes them.
    /// </summary>
    private string[] CollectAllGroups(chilInfo[] splitResults)
    {
        List<string> result = new List<string>();

        foreach (var item in splitResults)
            result.Add(item.group);
        return result.ToArray();
    }
    /// <summary>
    /// Assumes rows of 4 cells, each 50 px high. Example: 10 visible entries make 3 rows, so length
    /// is 150; a 100 px viewport gives Scrollable 50 and a handle size of about 0.67, which is
    /// clamped to no less than 0.15.
    /// </summary>
    void UpdateAnimationsViewInfo()
    {
        int count = ds.alreadyDisplay.FindAll(obj => obj.gameObject.activeInHierarchy).Count;
        var length = (count / 4 + (count % 4 == 0 ? 0 : 1)) * 50;
        RectTransform rt = Layout.transform as RectTransform;
        Scrollable = (int)(length - rt.rect.size.y);
        Scroll.size = Mathf.Clamp(rt.rect.size.y / length, 0.15f, 1);
        Scroll.gameObject.SetActive(Scrollable > 0);
    }
    void RedrawPreview()
    {

    }
    #endregion
}

[AddComponentMenu("魅演3D/动画大师/角色动画窗口动画条目")]
public class CharacterAnimationsWindow_AnimateLi : MonoBehaviour, IRecyclable, PeldaRel.IObjectPoolObject, IPointerEnterHandler, IPointerExitHandler
{
    public Toggle button;
    public Image backgroundBox;
    public Text txt;
    bool isPointerStay = false;
    public CharacterAnimationsWindow Ctrl { get; private set; }//返回控制窗口

    internal CharacterAnimationsWindow.chilInfo Info { get; private set; }
    /// <summary>
    /// Falls back to its own Toggle and joins the parent ToggleGroup, so only one entry is on at a
    /// time.
    /// </summary>
    private void Start()
    {
        if (!button)
        {
            button = GetComponent<Toggle>();
        }
        button.group = GetComponentInParent<ToggleGroup>();
        button.onValueChanged.AddListener(NotifyWindowSelectThisAnimate);
    }

    /// <summary>
    /// Plays the motion only when the entry turns on, but moves the selection mark to this entry on
    /// any value change.
    /// </summary>
    private void NotifyWindowSelectThisAnimate(bool isOn)
    {
        if (isOn)
        {
            Ctrl.ActAnimate(Info.animateName,txt.text);
        }
        Ctrl.isSelectedAnimateLi?.backgroundBox.gameObject.SetActive(false);
        backgroundBox.gameObject.SetActive(true);
        Ctrl.isSelectedAnimateLi = this;
    }

    #region IRecyclable
    public void Prepare()
    {
        gameObject.SetActive(true);
    }
    public void Recycle()
    {
        this.gameObject.SetActive(false);
    }
    #endregion
    /// <summary>
    /// The GameObject name becomes the raw motion string, which keyword matching also searches.
    /// </summary>
    public void SetAnimate(CharacterAnimationsWindow ctrl, string displayName, string originName)
    {
        Ctrl = ctrl;
        name = originName;
        txt.text = displayName;
    }

    /// <summary>
    /// Must follow SetAnimate, because it uses Ctrl; it replaces the label with the cleaned parsed
    /// name.
    /// </summary>
    internal void SetInfo(CharacterAnimationsWindow.chilInfo childInfo)
    {
        Info = childInfo;
        txt.text = Ctrl.OptimizeAnimationName(this.Info.name);
    }

    /// <summary>
    /// Loaded lazily once and shared by every entry; GetTranslateCH adds to it at runtime.
    /// </summary>
    public static Translation Translation
    {
        get
        {
            if (m_Translation == null )
            {
                m_Translation = ResMgr.Data.Load<Translation>("animateNameTranslate");
            }
            return m_Translation;
        }
    }
    static Translation m_Translation;
    static bool ContainsChinese(string input)
    {
        return chineseRegex.IsMatch(input);
    }
    /// <summary>
    /// Matches one character in the CJK range U+4E00 to U+9FA5.
    /// </summary>
    static Regex chineseRegex = new Regex(@"[\u4e00-\u9fa5]");
    /// <summary>
    /// Keys containing Chinese are returned as is; otherwise the whole key is looked up first. Keys
    /// with fewer than two '-', '_' or space-separated tokens are registered as self-translations.
    /// Longer keys are translated token by token, and unknown tokens are registered and kept.
    /// Example: "walk_fast" with only "walk"→"走" known gives "走 fast".
    /// </summary>
    public static string GetTranslateCH(string key)
    {
        if (ContainsChinese(key))
        {
            return key;
        }
        if (findTranslate(key, out var word))
        {
            return word;
        }
        var pattern = @"[-_ ]";
        List<string> keywords_sp = new List<string>();
        keywords_sp.AddRange(Regex.Split(key, pattern));
        keywords_sp.RemoveAll(str => string.IsNullOrEmpty(str));
        if (keywords_sp.Count < 2)
        {
            WordsTranslate newTranslate = new WordsTranslate();
            newTranslate.Key = key;
            newTranslate.Words = key;
            Translation.Add(newTranslate);
            return key;
        }
        var sb = new StringBuilder();

        foreach (var item in keywords_sp)
        {
            if(findTranslate(item, out word))
            {
                // A stored translation with empty words drops that token from the result.
                if (!string.IsNullOrEmpty(word))
                {
                    sb.Append(word + " ");
                }
            }
            else if(!string.IsNullOrEmpty(item))
            {
                WordsTranslate newTranslate = new WordsTranslate();
                newTranslate.Key = item;
                newTranslate.Words = item;
                Translation.Add(newTranslate);
                sb.Append(item);
                sb.Append(" ");
            }
        }
        var result = sb.ToString().Trim();
        if (string.IsNullOrEmpty(result))
        {
            return key;
        }
        return result;
    }

    /// <summary>
    /// On a miss, word is set to empty so callers never see null.
    /// </summary>
    private static bool findTranslate(string key,out string word)
    {
        if (Translation.tryGetTranslate(key, out var translate))
        {
            word = translate.Words;
            return true;
        }
        word = string.Empty;
        return false;
    }

    /// <summary>
    /// A null or empty group means all groups; an entry outside the chosen group is hidden without
    /// checking the keyword.
    /// </summary>
    internal void MatchKeyword(string keyword, string group)
    {
        if (string.IsNullOrEmpty(group) || string.Equals(group,Info.group))
        {
            MatchKeyword(keyword);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Case-insensitive substring match against the raw motion name and the displayed label; a
    /// blank keyword shows the entry.
    /// </summary>
    private void MatchKeyword(string keyword)
    {
        if (string.IsNullOrWhiteSpace(keyword))
        {
            this.gameObject.SetActive(true);
            return;
        }
        keyword = keyword.ToLower();
        if (this.name.ToLower().Contains(keyword))
        {
            this.gameObject.SetActive(true);
            return;
        }
        if (txt.text.ToLower().Contains(keyword))
        {
            this.gameObject.SetActive(true);
            return;
        }
        this.gameObject.SetActive(false);
    }

    public void OnInstantiate() { }

    /// <summary>
    /// Forwards pointer leave and enter to the window's delayed hover preview.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerStay = false;
        Ctrl.AnimationHoverExit(this);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerStay = true;
        Ctrl.AnimationHoverEnter(this);
    }
}
/// <summary>
/// Keeps one preview object at a time under prefabRoot, filmed by renderCamera into a temporary
/// RenderTexture.
/// </summary>
public class VisionRuntimePreview : MonoBehaviour
{
    [SerializeField] Transform prefabRoot;
    [SerializeField] Camera renderCamera;
    GameObject preview;
    RenderTexture temptex;
    internal void clear()
    {

        if (preview)
        {

            Destroy(preview.gameObject);
        }
    }
    /// <summary>
    /// Takes an existing object, destroying the previous one first; the window passes its clone
    /// here.
    /// </summary>
    public Texture SetOn(GameObject previewGo, int width, int height)
    {
        if (preview)
        {
            Destroy(preview.gameObject);
        }
        preview = previewGo;

        return getReady(width, height);
    }
    /// <summary>
    /// Instantiates the prefab under prefabRoot and also returns the new instance through creation.
    /// </summary>
    public Texture SetOn(GameObject prefab, int width, int height, ref GameObject creation)
    {
        if (preview)
        {
            Destroy(preview.gameObject);
        }

        creation = preview = Instantiate(prefab, prefabRoot);

        return getReady(width, height);
    }

    /// <summary>
    /// Re-parents the object, resets its local pose, scales it by 5, activates it and moves its
    /// renderers to this layer. The texture (24-bit depth, 8× MSAA, sRGB) is created only on the
    /// first call; later calls return it whatever width and height are passed.
    /// </summary>
    private Texture getReady(int width, int height)
    {
        preview.transform.SetParent(prefabRoot, false);
        preview.transform.localPosition = Vector3.zero;
        preview.transform.localRotation = Quaternion.identity;
        preview.transform.localScale = Vector3.one * 5;
        preview.gameObject.SetActive(true);
        Program.SafeRun(fixPreviewGameObject, "安全运行的时候发生了错误");
        if (temptex == null)
            renderCamera.targetTexture = this.temptex
                = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32,
                    RenderTextureReadWrite.sRGB, 8, RenderTextureMemoryless.MSAA);

        return temptex;
    }

    /// <summary>
    /// Puts every renderer under the preview onto this component's layer.
    /// </summary>
    private void fixPreviewGameObject()
    {
        var arr = preview.GetComponentsInChildren<Renderer>();
        foreach (var item in arr)
        {
            item.gameObject.layer = this.gameObject.layer;
        }
    }
}

/// <summary>
/// When enabled, this element moves to the end of its siblings; when disabled, it moves to sibling
/// index 1.
/// </summary>
class LoginwindowUI : UnityGUIFramework.Core.UIElement
{
    protected override void OnEnable()
    {
        transform.SetAsLastSibling();
    }
    protected override void OnDisable()
    {
        transform.SetSiblingIndex(1);
    }
}
