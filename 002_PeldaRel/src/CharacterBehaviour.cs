/*
 * Binds a character scene object to its saved VisionFileCharacter and splits its editing and
 * playback into per-track modules. initRoleModules must run first: it stores the file, registers
 * the timeline and creates the transform, motion and dialog modules. TellReferenceData runs later
 * and may add speaking and blink modules, depending on the source character's flags. Each module
 * is keyed by the clip type it edits. Prepare, Seek and QuitPlay pass the call to every module in
 * that dictionary. Editor state flows back into ReferenceFile: default pose, scale, active
 * options, and removal when the object is marked destroyed.
 */
using Evravel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using v3dCharacter.Character;
using Vision.MovieDirector;
using PeldaRel;
using PeldaRel.Datas;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using PeldaRel.Timelines;
using static PeldaRelEditor;

public class CharacterBehaviour : AnimatableSceneObjectBehaviour
{
    /// <summary>
    /// The file is stored before anything else because the ReferenceTimeline getter,
    /// initCharacterEssential and every ApplySourceFile call read ReferenceFile.
    /// </summary>
    internal void initRoleModules(VisionFileCharacter file)
    {
        this.m_ReferenceFile = file;

        // Reading the property forces the lazy timeline lookup, so the timeline exists before any
        // module is created.
        TimelineCharacter reference = ReferenceTimeline;

        ReferenceFile.Role = this;
        initCharacterEssential(); // 放在这里，因为在预览播放器上也需要创建角色
        // transform
        transCtrl = this.PrepareComponent<CharacterTransformBehaviour>();
        transCtrl.ApplySourceFile(file);
        // Dictionary.Add throws ArgumentException on an existing key, so a second call on the same
        // object throws here.
        modules.Add(typeof(CharacterMotivate), transCtrl);
        // motion
        animCtrl = this.PrepareComponent<CharacterMotionBehaviour>();
        animCtrl.ApplySourceFile(file);
        modules.Add(typeof(CharacterMotion), animCtrl);

        // 对话表演
        dialogCtrl = PrepareComponent<CharacterDialogBehaviour>();
        dialogCtrl.ApplySourceFile(file);
        modules.Add(typeof(CharacterDialogContent), dialogCtrl);
    }
    /// <summary>
    /// 新加到场景中 的角色需要设定初始的位置以生成路径信息
    /// </summary>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    internal void SetDefaultTransform(Vector3 position, Quaternion rotation)
    {
        // Writes the pose into the file first, then snaps the scene object to it through the
        // transform module.
        ReferenceFile.position = position;
        ReferenceFile.rotation = rotation;
        TransCtrl.Flash(position, rotation);
    }
    /// <summary>
    /// 动画编辑数据
    /// </summary>
    /// <param name="data"></param>
    private void setDataSource(VisionCharacter data)
    {
        // The null checks are needed because blinkCtrl and speakCtrl exist only when
        // TellReferenceData created them.
        characterData = data;
        animCtrl?.Init(data);
        blinkCtrl?.Init(data);
        speakCtrl?.Init(data);
    }
    /// <summary>
    /// Every module gets Init(this) before ApplySourceFile, so a module can reach its owner while
    /// it reads the file.
    /// </summary>
    private T PrepareComponent<T>() where T : CharacterBehaviourComponent
    {
        T o = this.RawComponent<T>();
        o.Init(this);
        return o;
    }
    public CharacterBehaviourComponent[] GetModules()
    {
        return modules.Values.ToArray();
    }
    /// <summary>
    /// Returns null both when no module is registered for T and when the stored module is not a
    /// CharacterBehaviourComponent&lt;T&gt;.
    /// </summary>
    public CharacterBehaviourComponent<T> GetModule<T>() where T : CharacterClipRange
    {
        Type t = typeof(T);
        if (modules.ContainsKey(t))
        {
            return modules[t] as CharacterBehaviourComponent<T>;
        }
        return null;
    }

    // 动作修改组件 
    private CharacterMotionBehaviour animCtrl;
    private CharacterTransformBehaviour transCtrl;
    private CharacterDialogBehaviour dialogCtrl;
    private CharacterSpeakingBehaviour speakCtrl;
    private CharacterEmotionBehaviour blinkCtrl;
    private VisionCharacter characterData;
    public const float CHARACTER_MOVE_BASE_SPEED = 2f;
    private Animator anim;
    private Vector3 origin;
    /// <summary>
    /// Maps a clip data type to the module that edits it. Examples: CharacterMotivate to transCtrl,
    /// CharacterMotion to animCtrl.
    /// </summary>
    private Dictionary<Type, CharacterBehaviourComponent> modules = new Dictionary<Type, CharacterBehaviourComponent>();
    private bool isPropertiesManager;
    private TimelineCharacter registered;
    private List<CharacterDialogContent> boundDialogs = new List<CharacterDialogContent>();
    private CharacterBodyFollowCanvas m_Canvas;

    public VisionFileCharacter ReferenceFile => m_ReferenceFile;

    public CharacterMotionBehaviour AnimCtrl => animCtrl;
    public CharacterTransformBehaviour TransCtrl => transCtrl;
    public Dictionary<Type, CharacterBehaviourComponent> Modules => modules;
    public CharacterDialogBehaviour DialogCtrl => dialogCtrl;
    public CharacterEmotionBehaviour BlinkCtrl => blinkCtrl;
    public ResourceContentCharacter Source { get; private set; }

    internal List<CharacterDialogContent> BoundDialogs { get => boundDialogs; set => boundDialogs = value; }

    private Property_NameField namefield;
    private Property_Position positionField;
    private Property_Rotation rotationField;
    private Property_Scale scaleField;

    private Property_Function renew;
    private Property_Function addanim;
    private Property_Function changedef;
    private VisionFileCharacter m_ReferenceFile;

    /// <summary>
    /// The first read asks RoleCenter for a timeline and caches it in registered.
    /// GetRegisteredTimeline returns only the cache, so it is null until this getter has been read.
    /// </summary>
    public TimelineCharacter ReferenceTimeline
    {
        get
        {
            if (this.registered == null)
            {
                this.registered = Editor.RoleCenter.EnsureTimelineForCharacter(this);
            }
            return this.registered;
        }
    }
    public TimelineCharacter GetRegisteredTimeline => this.registered;

    public Animator GetAnimator()
    {
        return this.anim;
    }

    public CharacterBodyFollowCanvas Canvas => m_Canvas;

    protected override void Start()
    {
        base.Start();
        if (Selected == null)
        {
            this.Selected = new ExposeToEditorUnityEvent();
        }
        Selected.AddListener(onCharSelected);

        // CharacterBehaviour adds the canvas and calls SetCharacter in the same frame, before the
        // canvas's own Start runs. Without a Role set by then, that Start does nothing.
        this.m_Canvas = this.gameObject.AddComponent<CharacterBodyFollowCanvas>();
        m_Canvas.SetCharacter(this);

    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The file is detached from its parent only for an editor-side deletion. Any other
        // teardown leaves the file in the saved data.
        if (this.MarkAsDestroyed)
        {
            if (this.ReferenceFile != null)
            {
                this.ReferenceFile.parent.Remove(this.ReferenceFile);
            }
        }
    }

    private void OnDisable()
    {
        // If no timeline was registered yet, reading ReferenceTimeline here registers one before
        // disabling it.
        this.ReferenceTimeline?.Disable();
    }

    private void OnEnable()
    {
        if (this.ReferenceFile != null)
        {
            ReferenceTimeline?.Enable(); // 回退也会造成删除，但是无法销毁
        }
    }
    private void onCharSelected(ExposeToEditor arg0)
    {
        PeldaRel.UIMgr.EditorPage.FloatingToolBar.Draw(Editor.RoleCenter.ShowQuickOptions(this));
    }

    /// <summary>
    /// The property objects are built once and reused. Their values are refreshed from the live
    /// transform on every call.
    /// </summary>
    protected override IProperty[] GetProperties()
    {
        if (namefield == null)
        {
            namefield = new Property_NameField(this);
            positionField = new Property_Position(this);
            rotationField = new Property_Rotation(this);
            scaleField = new Property_Scale(this);
            // The delegate binds AnimCtrl now, so the first call must come after initRoleModules
            // has set animCtrl.
            renew = new Property_Function("替换当前动画", this.AnimCtrl.ChangeAnimateAtTime);
            addanim = new Property_Function("当前时间插入新动画", this.AddMotionClick);
            changedef = new Property_Function("设置待机时候默认动画", this.ChangeDefaultAnimate);
        }
        namefield.Value = base.name;
        positionField.Value = base.transform.position;
        rotationField.Value = base.transform.eulerAngles;
        scaleField.Value = base.transform.lossyScale;

        // Either list has six entries. If a motion already exists, "replace current animation" is
        // offered; if not, "insert new animation" is offered.
        if (this.AnimCtrl.alradyHasMotion())
        {
            return new IProperty[] { namefield, positionField, rotationField, scaleField, renew, changedef };
        }
        else
        {
            return new IProperty[] { namefield, positionField, rotationField, scaleField, addanim, changedef };
        }
    }

    private void ChangeDefaultAnimate()
    {
        string baseMotion = AnimCtrl.GetDefaultMotion();
        // Passes ReferenceFile.SetBaseMotion as the callback, together with the current default
        // motion as the starting choice.
        CharacterAnimationsWindow.singleton.RenewAnimate(this, ReferenceFile.SetBaseMotion, baseMotion);
    }

    private void AddMotionClick()
    {
        // Records the current player time as the new clip's start before the animation window
        // opens with no callback.
        AnimCtrl.MarkNewStart(Player.Time.time);
        CharacterAnimationsWindow.singleton.RenewAnimate(this, null, "");
    }

    internal override VisionFile GetConfigFile()
    {
        return ReferenceFile;
    }

    internal void SeekDefaultPosition()
    {
        TransCtrl.Flash(ReferenceFile.position, ReferenceFile.rotation);
    }

    internal void RestoreHumanScale()
    {
        this.transform.localScale = ReferenceFile.Scale;
    }

    private void initCharacterEssential()
    {
        transform.localScale = ReferenceFile.Scale;
    }

    /// <summary>
    /// Modules added later by TellReferenceData are included, because this loop reads the
    /// dictionary at call time.
    /// </summary>
    public override void Prepare()
    {
        foreach (KeyValuePair<Type, CharacterBehaviourComponent> pair in modules)
        {
            pair.Value.Prepare();
        }
    }

    public override void QuitPlay()
    {
        foreach (KeyValuePair<Type, CharacterBehaviourComponent> pair in modules)
        {
            pair.Value.QuitPlay();
        }
    }

    public override void Seek(float time)
    {
        foreach (KeyValuePair<Type, CharacterBehaviourComponent> pair in modules)
        {
            pair.Value.Seek(time);
        }
    }


    internal void UpdateRoleData(float time, Transform target)
    {
        transCtrl.UpdateRoleData(time, target);
    }
    public override void OnSelected()
    {
        base.OnSelected();
        EvravelDebug.Tips(this.name + " 选中了");
        Editor.TimelineGUI.SendFocusTo(this.ReferenceTimeline);
    }
    protected override void onLockedStateChanged()
    {
        // Without this guard, the timeline pushing its lock state back onto the role would raise
        // the change again in a loop.
        if (this.Locked == ReferenceTimeline.IsLocked)
            return; // 消息的来源既可能是通知变化触发的,也可能是又时间轴控制器触发的
        ReferenceTimeline.IsLocked = this.Locked;
        ReferenceTimeline.OnRoleLockStateChanged.Invoke(this.Locked);
    }


    internal void OnCharItemLongPress()
    {
        EvravelDebug.LogError("这是一个放弃的方案.长按的事件在别的地方触发");
    }
    public override void Comfirm()
    {
        transCtrl.AsignNewPosition();
    }

    internal void SetOptions(CharacterOptions activeOptions)
    {
        CharacterObjectHelper.UpdateOptions(this, activeOptions);
        ReferenceFile.SetActiveOption(activeOptions);
    }

    /// <summary>
    /// Requires initRoleModules first, since it uses ReferenceFile and AnimCtrl. It fills empty
    /// features by testing the animator. It adds the optional modules, then reloads animation
    /// states. setDataSource runs last so the new modules also receive Init(data).
    /// </summary>
    internal void TellReferenceData(ResourceContentCharacter reference)
    {
        Source = reference;
        ReferenceFile.SetSource(reference.Source);
        ReferenceFile.SetReferenceHash(reference.hash);
        if(Source.CharacterData.EmptyFeatures)
        {
            Source.CharacterData.Features = AnimCtrl.TestAnimateFeatures().ToArray();
        }
        if(Source.CharacterData.advance_Speaking)
        {
            speakCtrl = PrepareComponent<CharacterSpeakingBehaviour>();
            speakCtrl.ApplySourceFile(ReferenceFile);
            // As in initRoleModules, a repeated call with this flag set throws on the duplicate
            // key.
            modules.Add(typeof(CharacterSpeakOrder), speakCtrl);
        }
        if(Source.CharacterData.advance_Blink)
        {
            blinkCtrl = PrepareComponent<CharacterEmotionBehaviour>();
            blinkCtrl.ApplySourceFile(ReferenceFile);
            modules.Add(typeof(CharacterBlink), blinkCtrl);
        }
        animCtrl.ReloadAnimatoinStates(reference);
        setDataSource(reference.CharacterData);
    }

    internal void SetData(CharacterDataObject charData)
    {
        this.ReferenceFile.SetCharData(charData);
    }

    public override void TransformDirty()
    {
    }

    internal void CheckAnimateForNavi(CharacterMotivate nav, Action callback)
    {
        AnimCtrl.CheckAnimateForNavi(nav, callback);
    }

    internal void DoString()
    {
        DoString(this.animCtrl.GetDefaultMotion());
    }

    public void PlayState(string stateName)
    {
        // The Unity bool check also catches a destroyed component. In that case the motion
        // component is fetched again from this object.
        if (!animCtrl)
        {
            animCtrl = GetComponent<CharacterMotionBehaviour>();
        }
        this.AnimCtrl.PlayState(stateName);
    }

    private void DoString(string trigger)
    {
        if (!animCtrl)
        {
            animCtrl = GetComponent<CharacterMotionBehaviour>();
        }
        this.AnimCtrl.DoString(trigger);
    }

    protected override void transformDataChagned()
    {
        // The live position becomes the file's default pose only while the transform module has no
        // entries. Scale is always copied, and the version is bumped afterwards.
        if (transCtrl.GetList().Count == 0)
        {
            ReferenceFile.position = transform.position;
            ReferenceFile.rotation = transform.rotation;
        }
        ReferenceFile.Scale = GetScale();
        ReferenceFile.PushVersion();
    }
    public override void DoDelete()
    {
        Editor.RoleCenter.Delete(this);
    }

    protected override void onMarkAsDetroyed()
    {
        // Unregistering and re-registering the same cached timeline lets an undo restore this
        // role's timeline instead of creating a new one.
        Editor.RoleCenter.UnregisterTimeline(this, registered);
    }

    protected override void onMarkAsRestore()
    {
        Editor.RoleCenter.RegisterTimeline(this, registered);
    }

    public override void OnSaveFlush()
    {
    }

    internal void makeRotateAtThisTime(Quaternion from, Quaternion to)
    {
        transCtrl.AddRotate(Player.Time.time, from, to);
    }

    /// <summary>
    /// A destroyed role removes its file from the parent if the file is still there. A live role
    /// writes its file instead.
    /// </summary>
    internal void Flush()
    {
        if (MarkAsDestroyed)
        {
            if (this.ReferenceFile.parent.Contains(ReferenceFile))
            {
                this.ReferenceFile.parent.Remove(ReferenceFile);
                return;
            }
        }
        else
        {
            ReferenceFile.Flush(null);
        }
    }
}
