/*
 * Factory that turns a clip class name into a new instance. It matches three fixed names and
 * builds each instance with a null argument.
 */
using UnityEngine;
using PeldaRel;

namespace PeldaRel
{
    public class ASRF_T01_DefaultCreate : IAnimScReateFactory
    {
        public I3DAnimationClip Create(string className)
        {
            switch (className)
            {
                case "AnimSc_T01_ActiveGameObject": return new AnimSc_T01_ActiveGameObject(null);
                case "AnimSc_T01_DeactiveGameObject": return new AnimSc_T01_DeactiveGameObject(null);
                case "AnimSc_T01_MoveGameobjects":
                    return new AnimSc_T01_MoveGameobjects(null);
                // Any other name returns null, so callers must check the result.
                default: return null;
            }
        }

    }
}
