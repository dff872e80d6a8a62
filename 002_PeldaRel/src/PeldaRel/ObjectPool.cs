/*
 * Pools Unity components cloned from a prefab. Create puts the prefab itself into the recycled
 * state and uses its parent as the container unless one is given. Pop reuses a stored instance or
 * clones a new one, calling OnInstantiate only on new clones and Prepare on every pop. Push
 * recycles and stores an item, and Clear destroys only the stored free instances, not those handed
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel
{
    public abstract class ObjectPool
    {
        //释放
        public abstract void Clear();
    }

    /// <summary>
    /// 泛型对象池.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ObjectPool<T> : ObjectPool where T: Component, IObjectPoolObject
    {
        /// <summary>
        /// 弹出一个对象
        /// </summary>
        /// <returns></returns>
        public abstract T Pop();
        /// <summary>
        /// 向对象池中反堆一个对象.
        /// </summary>
        /// <param name="item"></param>
        public abstract void Push(T item);

        /// <summary>
        /// 通过一个预设生成一个对象池.
        /// </summary>
        /// <param name="prefab"></param>
        /// <returns></returns>
        public static ObjectPool<T> Create(T prefab, Transform parent=null)
        {
            prefab.Recycle();
            return new SampleObjectPool<T>
            {
                prefab = prefab,
                container = parent == null ? prefab.transform.parent : parent,
            };
        }
    }


    /// <summary>
    /// 标准的对象池形态, 
    /// </summary>
    /// <typeparam name="TCom"></typeparam>
    public class SampleObjectPool<TCom> : ObjectPool<TCom> where TCom : Component,IObjectPoolObject
    {
        public TCom prefab;
        public Transform container;

        /// <summary>
        /// Stack order means the most recently pushed item is the next one reused.
        /// </summary>
        protected Stack<TCom> freeToUse = new Stack<TCom>();

        public override void Clear()
        {
            while(freeToUse.Count > 0)
            {
                GameObject.Destroy(freeToUse.Pop().gameObject);
            }
        }

        public override TCom Pop()
        {
            TCom com = default;
            if (freeToUse.Count > 0)
            {
                com = freeToUse.Pop();
            }
            else
            {
                com = EvravelHelper.RawComponent<TCom>(GameObject.Instantiate(prefab.gameObject, container));
                com.OnInstantiate();
            }
            com.Prepare();
            return com;
        }

        public override void Push(TCom item)
        {
            // Recycle runs before the item is stored, so every instance in freeToUse is already
            // recycled when Pop calls Prepare on it.
            item.Recycle();
            freeToUse.Push(item);
        }
    }
}
