/*
 * Provides ray picking for the 3D view. VisionRaycastComponent is the base for components that
 * answer a ray test themselves and may carry an owning object; the generic subclass exposes that
 * owner as a typed value. SceneInteractModule selects the nearest hit among the scene root's
 * exposed objects and steps the selection through that list with the arrow keys. It also gathers
 * static colliders from scene physics parts, registered level art and locked exposed objects for
 * VisionRaycastHelper's static hit tests. Every selection change goes to the editor's Selection in
 * Replace mode.
 */
using System;
using System.Collections.Generic;
using Assets.Core.PeldaRel.Module.SaveAndLoad;
using UnityEngine;
using PeldaRel.Module.Core;
using static PeldaRelEditor;

namespace PeldaRel
{
    public abstract class VisionRaycastComponent<T> : VisionRaycastComponent where T : class
    {
        /// <summary>
        /// Hides the untyped owner; the read uses an "as" cast, so an owner that is not a T reads
        /// as null.
        /// </summary>
        public new T parent
        {
            get
            {
                return parent_obj as T;
            }
            protected set
            {
                parent_obj = value;
            }
        }

        internal void SetParent(T parent)
        {
            base.SetParent(parent);
        }
    }

    public abstract class VisionRaycastComponent : MonoBehaviour, IVisionRaycastObject
    {
        /// <summary> 碰撞器的所属对象,属于可选参数.</summary>
        protected object parent_obj { get; set; }

        internal void SetParent(object parent)
        {
            // A null owner is logged as an error but still stored.
            if(parent==null)
            {
                UnityEngine.Debug.LogError("搞锤子, 对象为null");
            }
            parent_obj = parent;
        }

        public abstract bool IntersectRay(Ray ray, out RaycastHit hitinfo);
    }
    /// <summary>
    /// 该模块允许用户在3D视窗中对3D对象进行射线选择.
    /// </summary>
    public class SceneInteractModule : EditorModule
    {
        /// <summary>
        /// Filled by RegisterLevelart and null until the first registration.
        /// </summary>
        List<IVisionRaycastObject> largeSceneColliders;
        /// <summary>
        /// Assigned only in FindSceneObject, which DoRaycastSelect calls when it sets IsSelected;
        /// the arrow-key stepping reads it.
        /// </summary>
        EditorSceneModule sceneRoot;

        /// <summary> 是否允许在SceneView中选中 </summary>
        public bool IsSelected { get; set; }

        public override void UpdateModule()
        {
            UpdateSelectedObject();
        }

        void UpdateSelectedObject()
        {
            if (IsSelected)
            {
                if(VisionMaskGraphic3D.IsFocused)
                {
                    // Stepping wraps around the list: with three exposed objects, Left or Up at
                    // cursor 0 goes to 2, and Right or Down at 2 goes back to 0.
                    if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        if (sceneRoot.Cursor == 0)
                            sceneRoot.Cursor = sceneRoot.ExposedObjects.Count - 1;
                        else
                            Editor.SceneRoot.Cursor--;

                        setSelectionObject(sceneRoot.ExposedObjects[sceneRoot.Cursor]);
                        ViewTool_UserKeys.SendFocus();
                    }
                    else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        if (sceneRoot.Cursor == sceneRoot.ExposedObjects.Count - 1)
                            sceneRoot.Cursor = 0;
                        else
                            Editor.SceneRoot.Cursor++;

                        setSelectionObject(sceneRoot.ExposedObjects[sceneRoot.Cursor]);
                        ViewTool_UserKeys.SendFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Picks the exposed object with the smallest hit distance. If that object is not
        /// selectable, the selection and IsSelected are left unchanged. A ray that hits nothing
        /// clears the selection and turns keyboard stepping off.
        /// </summary>
        internal void DoRaycastSelect(Ray ray)
        {
            //先检查所有的碰撞器是否被选中;
            EvravelDebug.Tips("测试发出射线", "#F88");


            //排序方法
            Comparison<RayCastResult<SceneObjectMono>> compare_cast =
                (x, y) => x.HitDistance.CompareTo(y.HitDistance);

            List<SceneObjectMono> list = Editor.SceneRoot.ExposedObjects;
            Component hitObj = null;

            //如果命中的对象都在这个列表里, 则认为命中物体是受编辑器影响的物体, 否则表示没有命中或者命中的物体是系统物体.
            List<RayCastResult<SceneObjectMono>> colliders =
                VisionRaycastHelper.RayCastAll(ray, list);

            if (colliders.Count > 0)
            {
                colliders.Sort(compare_cast);
                hitObj = colliders[0].item;
                if (hitObj is ISelectableObject)
                {
                    setSelectionObject(hitObj as ISelectableObject);
                    IsSelected = true;
                    // Moves the keyboard cursor onto the picked object so arrow keys continue from
                    // it.
                    FindSceneObject(colliders[0].item);
                }
            }
            else
            {
                hitObj = null;
                setSelectionObject(null);
                IsSelected = false;
            }
        }

        internal void FindSceneObject(SceneObjectMono sceneObject)
        {
            sceneRoot = Editor.SceneRoot;
            List<SceneObjectMono> list = sceneRoot.ExposedObjects;
            // If the object occurs more than once, the last index wins; if it is absent, the
            // cursor keeps its old value.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == sceneObject)
                    Editor.SceneRoot.Cursor = i;
            }
        }

        /// <summary>
        /// Performs the same nearest-hit test as DoRaycastSelect on the camera module's viewport
        /// ray, without changing the selection; it returns null when nothing is hit.
        /// </summary>
        public ITransformTarget GetHitTransformTarget()
        {
            Ray ray = Editor.CameraModule.SceneViewPortToRay;

            //排序方法
            Comparison<RayCastResult<SceneObjectMono>> compare_cast =
                (x, y) => x.HitDistance.CompareTo(y.HitDistance);

            List<SceneObjectMono> list = Editor.SceneRoot.ExposedObjects;

            //如果命中的对象都在这个列表里, 则认为命中物体是受编辑器影响的物体, 否则表示没有命中或者命中的物体是系统物体.
            List<RayCastResult<SceneObjectMono>> colliders =
                VisionRaycastHelper.RayCastAll(ray, list);

            if (colliders.Count > 0)
            {
                colliders.Sort(compare_cast);
                if (colliders[0].item != null)
                    return colliders[0].item;
            }

            return null;
        }




        /// <summary>
        /// Intersects the ray with the horizontal plane through the origin. A hit farther than
        /// maxDistance returns false but still fills info at that distance; for example, a plane
        /// hit at 30 with the default 20 gives false and a point 20 units along the ray.
        /// </summary>
        public bool HitTestGround(Ray ray, out RaycastHit info, float maxDistance = 20)
        {
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            bool result = plane.Raycast(ray, out var distance);

            if(result && distance > maxDistance)
            {
                EvravelDebug.Tips("检测到的地面距离测试点太远了.");
                result=false;
                distance=maxDistance;
            }

            info = new RaycastHit()
            {
                point = ray.GetPoint(distance),
                normal = Vector3.up
            };

            return result;
        }

        static void setSelectionObject(ISelectableObject obj)
        {
            PeldaRelEditor.Editor.Selection.Select(obj, SelectionMode.Replace);
        }


        /// <summary>
        /// Collects the scene's physics parts first, then registered level-art colliders, then
        /// raycast components under exposed objects that are locked; unlocked exposed objects are
        /// not included.
        /// </summary>
        public IVisionRaycastObject[] ComputeAllStaticColliders()
        {
            List<IVisionRaycastObject> list = new List<IVisionRaycastObject>();

            list.AddRange(Editor.SceneRoot.GetPhysicPartOfScene());

            if (largeSceneColliders != null)
                list.AddRange(largeSceneColliders);


            EvravelDebug.TODO("还差临时加入的小部件");


            List<SceneObjectMono> exposedObjects = Editor?.SceneRoot?.ExposedObjects;
            if (exposedObjects != null)
            {
                foreach (SceneObjectMono com in exposedObjects)
                {
                    if (com.Locked)
                    {
                        VisionRaycastComponent[] colliders =
                             com.GetComponentsInChildren<VisionRaycastComponent>();
                        list.AddRange(colliders);
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Replaces the level-art list from the root's direct children only. An exposed static
        /// scene element gives its physics parts, and another exposed transform gives its
        /// colliders. Children without one give whatever their static scene part collects, if they
        /// have one.
        /// </summary>
        internal void RegisterLevelart(GameObject sceneroot)
        {
            if (largeSceneColliders == null)
                largeSceneColliders = new List<IVisionRaycastObject>();

            largeSceneColliders.Clear();

            Transform rootTransform = sceneroot.transform;
            int childCount = rootTransform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform child = rootTransform.GetChild(i);
                ExposedTransform exposed = child.GetComponent<ExposedTransform>();
                if (exposed)
                {
                    if (exposed is VisionStaticSceneElement)
                        largeSceneColliders.AddRange((exposed as VisionStaticSceneElement).CollectPhysicParts());
                    else
                        largeSceneColliders.AddRange(exposed.myColliders);
                }
                else
                {
                    child.GetComponent<VisionStaticScenePart>()?.Collect(largeSceneColliders);
                }
            }
        }
    }
}
