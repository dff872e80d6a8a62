/*
 * Wraps a Transform that view control can drive, together with the input source used while it is
 * the active target; the input defaults to ViewControllerInputUserInputil.
 */
using System;
using UnityEngine;

namespace PeldaRel
{

    /// <summary>
    /// 是可以作为一个视角控制目标（正常来说是 只是中心点，原本的是 主相机的镜头位置 ）
    /// 可以通过视角移动操作目标，
    /// 可以反过来通过目标获得视角控制者的最新视野数据。
    /// </summary>
    public class ViewControlTarget
    {

        public Transform Target { get; private set; }

        public string Name
        {
            get
            {
                return Target.name;
            }
        }

        private Func<bool> canInteractiveFun;

        public IViewControllerInput Input;

        /// <summary>
        /// Returns false when no predicate is set, so the target is then treated as not
        /// interactive.
        /// </summary>
        public bool CanInteractive()
        {
            return canInteractiveFun != null && canInteractiveFun.Invoke();
        }

        public ViewControlTarget(Transform target)
        {
            Target = target;
            Input = new ViewControllerInputUserInputil();
        }
    }
}
