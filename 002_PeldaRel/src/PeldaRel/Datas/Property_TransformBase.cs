/*
 * Transform properties bound to an ITransformTarget. The base keeps the target, and each subclass
 * pushes its vector into the target in RefreshTransformData. Scale differs in that its Value reads
 * and writes the target directly.
 */
using UnityEngine;
using PeldaRel.Properties.Core;
using PeldaRel.Timelines;
namespace PeldaRel.Datas
{
    public abstract class Property_TransformBase : Property<Vector3>
    {
        public ITransformTarget Target { get; }

        public Property_TransformBase(ITransformTarget target) 
        {
            Target = target;
        }

        public override void OnValueChanged()
        {
            EvravelDebug.LogWarning("value changed");
        }

        /// <summary>
        /// Does nothing by default; subclasses apply Value to the target.
        /// </summary>
        public virtual void RefreshTransformData()
        {
        }
    }

    public class Property_Rotation : Property_TransformBase
    {
        public override string PropertyName { get; } = "角度";
        public Property_Rotation(ITransformTarget target) : base(target)
        {
        }

        public override void RefreshTransformData()
        {
            // Value is applied as Euler angles.
            Target.SetEulerAngles(Value);
        }
    }

    public class Property_Scale : Property_TransformBase
    {
        public override string PropertyName { get; } = "比例";

        public Property_Scale(ITransformTarget target) : base(target)
        {
        }

        /// <summary>
        /// Reads and writes go straight to the target's scale, so this property keeps no copy of
        /// its own.
        /// </summary>
        public override Vector3 Value
        {
            get => Target.GetScale();
            set => Target.SetLocalScale(value);
        }
        public override void RefreshTransformData()
        {
            // Because Value reads from the target, this reapplies the target's current scale to
            // itself.
            Target.SetLocalScale(Value);
        }

    }
    public class Property_Position : Property_TransformBase
    {
        public override string PropertyName { get; } = "位置";
        public Property_Position(ITransformTarget target) : base(target)
        {
        }
        public override void RefreshTransformData()
        {
            Target.SetPosition(Value);
        }
    }
}
