// Stand-in for the Knife post-processing outline component (Knife.PostProcessing.OutlineRegister):
// marks a renderer's object for the outline effect with a tint. No outline is drawn; SetDirty
// counts the changes an effect would pick up.
using UnityEngine;

namespace Knife.PostProcessing
{
    public class OutlineRegister : MonoBehaviour
    {
        public Color OutlineTint = Color.white;

        /// <summary>How often the settings were marked changed.</summary>
        public int Version { get; private set; }

        public void SetDirty()
        {
            Version++;
        }
    }
}
