/*
 * Base component for objects the editor can act on. Subclasses override the selection, deletion
 * and mark hooks. This class raises Selected, guards MarkAsDestroyed so its hooks fire only on a
 * real change, and measures renderer bounds over a whole object tree.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PeldaRel
{
    /// <summary>
    /// 编辑器中可以选择, 删除和恢复的场景对象的基类.
    /// 选中时通知 Selected; MarkAsDestroyed 改变时调用 onMarkAsDetroyed / onMarkAsRestore.
    /// </summary>
    public class ExposeToEditor : MonoBehaviour, ISelectableObject, ICompositionComponentAccessor
    {
        public ExposeToEditorUnityEvent Selected = new ExposeToEditorUnityEvent();

        /// <summary>
        /// All these permissions start as true; nothing in this class reads them.
        /// </summary>
        public bool CanInspect = true;
        public bool CanTransform = true;
        public bool CanDuplicate = true;
        public bool CanDelete = true;
        public bool CanRename = true;
        public bool CanCreatePrefab = true;
        public bool ShowSelectionGizmo = true;

        private bool markAsDestroyed;

        /// <summary> 被标记为删除 (可以撤销的删除) </summary>
        public bool MarkAsDestroyed
        {
            get { return markAsDestroyed; }
            set
            {
                // Assigning the current value returns here, so a hook runs once per real change
                // and never twice in a row.
                if (markAsDestroyed == value)
                {
                    return;
                }
                // The field is updated before the hook runs, so a hook that reads MarkAsDestroyed
                // already sees the new state.
                markAsDestroyed = value;
                if (value)
                {
                    onMarkAsDetroyed();
                }
                else
                {
                    onMarkAsRestore();
                }
            }
        }

        public virtual void OnSelected()
        {
            Selected?.Invoke(this);
        }

        public virtual void OnDeselected()
        {
        }

        public virtual void DoDelete()
        {
        }

        protected virtual void onMarkAsDetroyed()
        {
        }

        protected virtual void onMarkAsRestore()
        {
        }

        /// <summary> 自身及子物体所有渲染器的包围盒, 向各方向扩大 padding </summary>
        public Bounds CalculateBounds(float padding)
        {
            return CalculateBounds(gameObject, padding);
        }

        /// <summary> 物体及其子物体所有渲染器的包围盒, 向各方向扩大 padding; 没有渲染器时以物体位置为中心 </summary>
        public static Bounds CalculateBounds(GameObject go, float padding)
        {
            // Renderers on inactive children are not returned, but disabled renderers on active
            // objects are, so disabled renderers still widen the box.
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
            if (renderers.Length > 0)
            {
                // The first renderer's bounds replace the start box, so the object's own position
                // counts only if some renderer covers it.
                bounds = renderers[0].bounds;
                for (int i = 1; i < renderers.Length; i++)
                {
                    bounds.Encapsulate(renderers[i].bounds);
                }
            }
            // Expand grows the total size by its argument, so doubling padding adds padding on
            // every side: a 2-unit box with padding 0.5 becomes 3 units.
            bounds.Expand(padding * 2);
            return bounds;
        }
    }

    /// <summary>
    /// Concrete subclass because Unity cannot serialize a generic UnityEvent directly.
    /// </summary>
    public class ExposeToEditorUnityEvent : UnityEvent<ExposeToEditor> { }
}
