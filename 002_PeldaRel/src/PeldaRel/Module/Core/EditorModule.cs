
/*
 * Base for editor modules. Start, UpdateModule and Flush are empty hooks for subclasses, and
 * SetModuleActive switches the Actived flag, calling onActived or onDeactived only when the value
 * really changes.
 */
namespace PeldaRel.Module.Core
{
    public class EditorModule
    {
        /// <summary>
        /// 编辑器模块的名字
        /// </summary>
        public string ModuleName = "编辑器模块";

        /// <summary>
        /// 这个模块是否激活
        /// </summary>
        public bool Actived = true;


        internal PeldaRelEditor Editor => PeldaRelEditor.Editor;


        public virtual void Start()
        {

        }

        public virtual void UpdateModule()
        {

        }


        public virtual void Flush()
        {

        }

        public void SetModuleActive(bool actived = true)
        {
            // Repeated calls with the current value do nothing, so neither hook fires twice in a
            // row for the same state.
            if (Actived != actived)
            {
                Actived = actived;
                if (actived)
                {
                    onActived();
                }
                else
                {
                    onDeactived();
                }
            }
        }

        protected virtual void onDeactived()
        {

        }

        protected virtual void onActived()
        {

        }
    }
}
