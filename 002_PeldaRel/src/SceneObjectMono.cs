/*
 * Base class for 3D scene objects in the editor. Start adds mesh colliders where needed, prepares
 * transform data and registers the object with the editor's SceneRoot, and OnDestroy removes it
 * again. Selection and deselection show or hide an outline through a SceneObjectSecetion
 * component, which respects the lock state. The class also supplies name, position, rotation and
 * scale fields for a properties panel, and get/set methods for transform tools; every Set method
 * notifies subclasses through transformDataChagned.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ExAsset;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using PeldaRel.Datas;
using PeldaRel;
using Vision.MovieDirector;

public abstract class SceneObjectMono : ExposeToEditor, PeldaRel.Properties.Core.IPropertiesProvider, ITransformTarget, PeldaRel.CopyPasteable
{
    public VisionObjectTag Tag;

    internal abstract VisionFile GetConfigFile();


    private bool objectLocked = false;
    private SceneObjectSecetion selectionOutline;
    /// <summary>
    /// sceneitemdata
    /// </summary>
    internal SceneObject sceneObject;

    /// <summary>
    /// 是否选中中(用于高亮显示)
    /// </summary>
    public bool isSelected
    {
        get
        {
            // When the editor or its selection is missing, the left side is null and the result is
            // false.
            return (object)PeldaRelEditor.Editor?.Selection?.activeGameObject == (object)this;
        }
    }
    public virtual string PannelIdentity
    {
        get
        {
            // For an object named Chair this gives "(Chair)" followed by the object's ToString
            // text.
            return "(" + this.name + ")" + this.ToString();
        }
    }



    ExAsset.HieProperty_Transform Property_Transform;
    protected Property_NameField NameField;
    protected Property_Position PositionField;
    protected Property_Rotation RotationField;
    protected Property_Scale ScaleField;

    #region ITransformTarget
    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }
    public Quaternion Rotation
    {
        get
        {
            return transform.rotation;
        }
        set
        {
            transform.rotation = value;
        }
    }
    #endregion


    #region ITransformTarget


    public virtual bool Locked
    {
        get { return objectLocked; }
        set
        {
            // Assigning the current value returns early, so onLockedStateChanged fires only on a
            // real change.
            if (value == objectLocked) { return; }
            objectLocked = value;
            onLockedStateChanged();
        }
    }


    protected virtual void onLockedStateChanged()
    {

    }

    /// <summary>
    /// unity methods
    /// </summary>
    protected virtual void Start()
    {
        // Start reads PeldaRelEditor.Editor without a null check, so the editor must exist before
        // any scene object starts.
        TryFixColliders();

        CheckTransformData();
        PeldaRelEditor.Editor.SceneRoot.Add(this);
    }

    protected virtual void OnDestroy()
    {
        // invisibleSceneObject instances never try to leave SceneRoot.
        if (this is invisibleSceneObject)
        {
            return;
        }
        try
        {
            // Removal is skipped when the editor is not ready, and a NullReferenceException from
            // the editor chain is swallowed, so destruction does not throw.
            if (!PeldaRelEditor.isEditorReady)
            {
                return;
            }
            PeldaRelEditor.Editor.SceneRoot.Remove(this);
        }
        catch (NullReferenceException)
        {
        }
    }
    #endregion
    /// <summary>
    /// IProperty Provider
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public virtual bool SetName(string name)
    {
        base.name = name;
        return true;
    }
    public void SetOutlineVisible(bool visible)
    {
        // selectionOutline is created in updateOutlineState, so it must already have run through a
        // select or deselect before this method is called.
        if (visible)
        {
            selectionOutline.ActiveOutline();
        }
        else
        {
            selectionOutline.DeactiveOutline();
        }
    }
    public virtual void OnSaveFlush()
    {
        EvravelDebug.TipsError($"{name} OnSaveFlush (需要实现,否则内容可能无法正常写入)");
    }

    void CheckTransformData()
    {
        if (Property_Transform == null)
        {
            Property_Transform = new HieProperty_Transform
            {
                Value = this.transform
            };
        }
    }

    /// <summary>
    /// 无碰撞体 
    /// </summary>
    void TryFixColliders()
    {
        // The default GetComponentsInChildren call returns renderers on this object and on its
        // active children only.
        var arr = this.transform.GetComponentsInChildren<Renderer>();
        foreach (var item in arr)
        {
            // Skinned mesh renderers are left without colliders.
            if (item is SkinnedMeshRenderer)
            {

            }
            else
            {
                if (item)
                {
                    var col = item.GetComponent<Collider>();
                    var mat = item.GetComponent<MeshFilter>();

                    var couldAddCollider = true;
                    // A MeshCollider needs a mesh that is readable on the CPU, so renderers whose
                    // mesh is not readable are skipped. Renderers with no MeshFilter keep
                    // couldAddCollider true and get a collider as well.
                    if (mat != null)
                    {
                        couldAddCollider = mat.mesh.isReadable;
                    }

                    if (!col && couldAddCollider)
                    {
                        // A collider is added only where there is no Collider of any kind, so
                        // existing box or sphere colliders are kept.
                        item.gameObject.AddComponent<MeshCollider>();
                    }

                }
            }

        }
    }

    #region ISceneEditable
    public override void DoDelete()
    {
        PeldaRelEditor.Editor.Delete(this);
    }


    public virtual void TransformDirty()
    {
        EvravelDebug.Log("TransformDirty");
    }




    /// <summary>
    /// Implement
    /// </summary>
    public override void OnSelected()
    {
        OnSelectStateChanged(true);
        base.OnSelected();
    }

    public override void OnDeselected()
    {
        OnSelectStateChanged(false);
        base.OnDeselected();
    }

    public virtual void OnSelectStateChanged(bool outlineVisible = true)
    {
        updateOutlineState(outlineVisible);
    }

    void updateOutlineState(bool state)
    {
        // The outline component is added on first use and reused afterwards. Without forceUpdate,
        // CheckOutlineComponent rescans renderers only when its cache is empty.
        if (!selectionOutline)
        {
            selectionOutline = this.gameObject.AddComponent<SceneObjectSecetion>();
        }
        selectionOutline.CheckOutlineComponent();

        bool vis = state;
        // A selected object that is Locked shows its outline only when ShowOutlineWhileItemLocked
        // is set. Deselection always hides the outline.
        if (state)
        {
            if (Locked)
            {
                if (PeldaRel.AM3D.program.Setting.ShowOutlineWhileItemLocked)
                {
                    vis = true;
                }
                else
                {
                    vis = false;
                }
            }

        }

        if (vis)
        {
            selectionOutline.ActiveOutline();
        }
        else
        {
            selectionOutline.DeactiveOutline();
        }
    }

    #endregion



    #region 属性面板
    public string PropertyPanelName
    {
        get { return this.name + " - 属性面板"; }
    }

    public IProperty[] Properties
    {
        get
        {
            // Each read builds a new array and refreshes the field values from the transform.
            return GetProperties();
        }
    }
    public object TargetObject => this;

    protected virtual IProperty[] GetProperties()
    {
        EnsureProperties();
        return new IProperty[] {
            NameField,PositionField,RotationField,ScaleField
        };
    }

    public virtual void OnActivePropertiesPanel()
    {

    }

    public virtual void OnDeactivedPropertiesPanel()
    {

    }
    protected virtual void EnsureProperties()
    {


        // All four fields are created together, so checking NameField alone shows whether any of
        // them exist.
        if (NameField == null)
        {
            NameField = new Property_NameField(this);
            PositionField = new Property_Position(this);
            RotationField = new Property_Rotation(this);
            ScaleField = new Property_Scale(this);
        }

        // The values are refreshed on every call, so the panel reflects moves made outside it.
        PositionField.Value = transform.position;
        RotationField.Value = transform.eulerAngles;
        ScaleField.Value = transform.localScale;
    }


  
    #endregion








    float get_EulerAngles()
    {
        return transform.eulerAngles.x;
    }
    void set_EulerAngles(float value)
    {

        // Non-finite input becomes 0, then the value is clamped to 0..360 and applied as a pure Y
        // rotation with X and Z set to 0. For example, 400 becomes 360 and NaN becomes 0.
        if (float.IsInfinity(value) || float.IsNaN(value))
        {
            value = 0;
        }
        value = Mathf.Clamp(value, 0, 360);
        transform.eulerAngles = new Vector3(0, value, 0);
    }

    void set_scale(float value)
    {
        // Non-finite input becomes 1, then the value is clamped to 0.05..20 and applied to all
        // three axes. For example, 0 becomes 0.05 and 50 becomes 20.
        if (float.IsInfinity(value) || float.IsNaN(value))
        {
            value = 1f;
        }
        value = Mathf.Clamp(value, .05f, 20f);
        transform.localScale = Vector3.one * value;
    }
    float get_scale()
    {
        return transform.localScale.x;
    }
    /// <summary>
    /// 拷贝目标数据(面板使用)
    /// </summary>
    public bool CouldCopy
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// 是否可以粘贴最后一次的数据(面板使用)
    /// </summary>
    public bool CouldPaste
    {
        get
        {
            // Paste is offered only after Copy has been called on this same instance, and nothing
            // shown ever resets the flag.
            return isCopied;
        }
    }

    public bool isDone => true;

    bool isCopied = false;
    public void Copy()
    {
        isCopied = true;
    }

    public virtual void Paste()
    {
        EvravelDebug.LogError("Paste.");
    }

    public virtual ITransformTarget GetTransformTarget()
    {
        return this;
    }

    public virtual void Comfirm()
    {
        EvravelDebug.Tips("ITransformTarget.Comfirm");
    }

    public virtual Vector3 GetEulerAngles()
    {
        return transform.eulerAngles;
    }

    public virtual Vector3 GetPosition()
    {
        return transform.position;
    }

    public virtual Vector3 GetScaleV3()
    {
        return transform.localScale;
    }

    public virtual void SetLocalScaleV3(Vector3 scale)
    {
        transform.localScale = scale;
        transformDataChagned();
    }

    /// <summary>
    /// Returns a clamped copy and leaves the transform unchanged. For example, a scale of (0, 2,
    /// 500) returns (0.01, 2, 100).
    /// </summary>
    public virtual Vector3 GetScale()
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Clamp(scale.x, .01f, 100);
        scale.y = Mathf.Clamp(scale.y, .01f, 100);
        scale.z = Mathf.Clamp(scale.z, .01f, 100);
        return scale;
    }

    public virtual Bounds ReComputeBounds()
    {
        // Fixed bounds: a unit cube centred half a unit up, spanning y from 0 to 1, whatever the
        // renderers' real extents are.
        return new Bounds(Vector3.up * 0.5f, Vector3.one);
    }

    public virtual void SetEulerAngles(Vector3 angle)
    {
        transform.eulerAngles = angle;
        transformDataChagned();
    }
    public virtual void SetEulerAngles(float angle)
    {
        transform.eulerAngles = new Vector3(0, angle, 0);
        transformDataChagned();
    }

    public virtual void SetLocalScale(Vector3 scale)
    {
        // Unlike SetLocalScaleV3, this clamps each axis to 0.01..100 before applying it, so a
        // negative axis that would mirror the object becomes 0.01.
        scale.x = Mathf.Clamp(scale.x, .01f, 100);
        scale.y = Mathf.Clamp(scale.y, .01f, 100);
        scale.z = Mathf.Clamp(scale.z, .01f, 100);
        transform.localScale = scale;
        transformDataChagned();
    }
    public virtual void SetPosition(Vector3 position)
    {
        EvravelDebug.LogWarning("SET NEW POS:XXX -");
        transform.position = position;
        transformDataChagned();
    }

    /// <summary>
    /// The Set methods above call this, but the Position and Rotation property setters do not. It
    /// does nothing by default.
    /// </summary>
    protected virtual void transformDataChagned()
    {


    }

    /// <summary>
    /// Every instance gets a new id from UidGenerator when it is constructed, and subclasses may
    /// replace it.
    /// </summary>
    public string guid { get; protected set; } = UidGenerator.GetId();

}
