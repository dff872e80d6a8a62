/*
 * Ray tests against the editor's own raycast components as well as Unity colliders. RayCastAll
 * tests every VisionRaycastComponent under each target and leaves sorting to its callers. The
 * static tests run over SceneInteractModule's static collider set and return hits nearest first.
 * The Collider extension applies the same nearest-first rule to Unity colliders, and
 * HitTestSurface is a plain physics raycast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PeldaRel
{

    public static class VisionRaycastHelper
    {

        /// <summary>
        /// Each target is recorded at most once, with the distance of the first of its child
        /// components to report a hit. For example, components hitting at 5 and then at 2 record
        /// the target at 5, and targets with no hit are left out.
        /// </summary>
        public static List<RayCastResult<T>> RayCastAll<T>(Ray ray, List<T> targets)
            where T:Component
        {
            List<RayCastResult<T>> results = new List<RayCastResult<T>>();
            List<T> hitList = new List<T>();
            foreach (T collider in targets)
            {
                var world_colliders=collider.GetComponentsInChildren<VisionRaycastComponent>();
                foreach (VisionRaycastComponent c in world_colliders)
                {
                   
                    if (c.IntersectRay(ray, out var hit))
                    {
                        if (!(hitList.Contains(collider)))
                        {
                            
                            hitList.Add(collider);
                            results.Add(new RayCastResult<T>()
                            {
                                item = collider,
                                HitDistance = hit.distance
                            });
                        }
                    }
                }
            }
           
            return results;
        }


        #region 过期的代码
        internal static List<RayCastResult<SceneObjectMono>> CastAll_Obsolete(Ray ray)
        {
            return null;

        }

        internal static void OptimizeList(List<RayCastResult<SceneObjectMono>> list)
        {
        }


        /// <summary>
        /// A missing object counts as locked, the same as one whose Locked flag is set.
        /// </summary>
        internal static bool TestLockObject(SceneObjectMono com)
        {
            if (com == null)
                return true;

            if (com.Locked)
                return true;

            return false;
        }

        static bool testLockObject(RayCastResult<SceneObjectMono> obj)
        {
            return TestLockObject(obj.item);
        }

        static int sortListByHitDistance(RayCastResult<SceneObjectMono> x, RayCastResult<SceneObjectMono> y)
        {
            if (PeldaRelEditor.Editor.Setting.NotlockedObjectSelectedFirst)
            {
                float ax = x.HitDistance * (x.item.Locked ? 100 : 1);
                float ay = y.HitDistance * (y.item.Locked ? 100 : 1);
                return ax.CompareTo(ay);
            }

            return x.HitDistance.CompareTo(y.HitDistance);
           
        }
        #endregion

        #region 获取射线命中的静态对象

        /// <summary>
        /// Takes the nearest hit over the current static collider set. Any exception gives false
        /// with a default hitinfo, and it is logged only when Program.DebugErrorMsg is on.
        /// </summary>
        internal static bool HittestStaticObjects(Ray ray, out RaycastHit hitinfo)
        {

            hitinfo = default;

            try
            {
                

                bool result = HittestStaticObjects(ray, ComputeAllStaticColliders(), out RaycastHit[] hits);
                if (result)
                    hitinfo = hits[0];
                return result;
            }
            catch(Exception e)
            {
                if(Program.DebugErrorMsg)
                {
                    EvravelDebug.LogError("运行射线检测失败,无法检测到对象");
                    EvravelDebug.Exception(e);
                }
                return false;
            }
        }

        /// <summary>
        /// Null input gives an empty array and false; otherwise every reported hit is kept, sorted
        /// by ascending distance.
        /// </summary>
        internal static bool HittestStaticObjects(Ray ray, IVisionRaycastObject[] colliders, out RaycastHit[] hits)
        {
            if (colliders == null)
            {
                hits = new RaycastHit[0];
                return false;
            }

           List<RaycastHit> hitList = new List<RaycastHit>();
     
            // 测试碰撞.
            foreach (IVisionRaycastObject child in colliders)
            {
                if (child.IntersectRay(ray, out var info))
                {
                    hitList.Add(info);
                }
            }

            hitList.Sort((x, y) => x.distance.CompareTo(y.distance));

            hits = hitList.ToArray();

            if (hits.Length==0)
                return false;

            return true;
        }

        internal static IVisionRaycastObject[] ComputeAllStaticColliders()
        {

            return PeldaRelEditor.Editor.Interactable.ComputeAllStaticColliders();
          
        }

        /// <summary>
        /// The distance limit is passed to each collider's own Raycast; the default float.MaxValue
        /// means no limit, and hits come back nearest first.
        /// </summary>
        internal static bool Raycast(this IEnumerable<Collider> colliders,Ray ray, out RaycastHit[] hits, float distance = float.MaxValue)
        {
            if (colliders == null)
            {
                hits = new RaycastHit[0];
                return false;
            }

            List<RaycastHit> hitList = new List<RaycastHit>();
            // 测试碰撞.
            foreach (Collider child in colliders)
            {
                if (child.Raycast(ray, out var info, distance))
                {
                    hitList.Add(info);
                }
            }

            hitList.Sort((x, y) => x.distance.CompareTo(y.distance));

            hits = hitList.ToArray();

            if (hits.Length==0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        internal static bool HitTestSurface(Ray ray, out RaycastHit hitinfo)
        {
            // Scene physics with a fixed reach of 65535 units and Unity's default raycast layer
            // mask.
            return Physics.Raycast(ray, out hitinfo, 65535f);
        }
        #endregion
    }

}
