/*
 * Provides property panels for a clip range. CliprangeProperties builds a duration property and a
 * name field, but GetProperties returns only the name field. PropertyTemplate supplies the shared
 * IPropertiesProvider members: Properties calls GetProperties on every read, and TargetObject is
 * the template itself.
 */
using PeldaRel.Properties;
using UnityGUIFramework.Essential;
using PeldaRel.Properties.Core;
using UnityEngine;
using PeldaRel.Datas;
using UnityGUIFramework.Core;

namespace PeldaRel.CommonProperties
{
    class Property_ClipDuration
      : PeldaRel.Properties.Core.Property<ClipRange>
    {
        public override string PropertyName => "时间轴长度";
        private ClipRange clip;


        public Property_ClipDuration(ClipRange  clip)
        {
            this.clip = clip;
        }
     

        public override void OnValueChanged()
        {

        }
    }


    class CliprangeProperties : PropertyTemplate
    {
        private Property_ClipDuration duration;
        private Property_NameField namefield;

        public CliprangeProperties(ClipRange clip)
        {
            duration = new Property_ClipDuration(clip);
            
            // The getter always returns a fixed label, and the setter ignores its input.
            namefield = new Property_NameField(()=> "时间轴片段", str=>{});
        }
        public override IProperty[] GetProperties()
        {
            return new IProperty[]{ namefield };
        }

        /// <summary>
        /// Both overloads just construct a new instance; the generic one accepts any ClipRange
        /// subclass.
        /// </summary>
        public static CliprangeProperties GetProperties
            (ClipRange target)
        {
            var rtn = new CliprangeProperties(target);
            
            return rtn;
        }
        public static CliprangeProperties
            GetProperties<T>(T target)where T:ClipRange
        {
            var rtn = new CliprangeProperties(target);

            return rtn;
        }

        public override void OnActivePropertiesPanel()
        {
            // Both panel hooks only log an error naming the runtime type.
            EvravelDebug.TipsError(this.GetType().Name + " has no priperties.");
        }

        public override void OnDeactivedPropertiesPanel()
        {
            EvravelDebug.TipsError(this.GetType().Name + " has no priperties.");
        }
    }

    public abstract class PropertyTemplate:IPropertiesProvider
    {
        public abstract IProperty[] GetProperties();

        /// <summary>
        /// Recomputed on every access, so each read builds a new array.
        /// </summary>
        public IProperty[] Properties=>GetProperties();

        public object TargetObject => this;

        public string PropertyPanelName { get; set; } = "属性面板";

        public abstract void OnActivePropertiesPanel();
        public abstract void OnDeactivedPropertiesPanel();

    }
}
