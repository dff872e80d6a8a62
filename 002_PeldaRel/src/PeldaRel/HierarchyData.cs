using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// One row of the scene hierarchy view: the scene object it stands for, its place in the
    /// view and the order in which it entered the list.
    /// </summary>
    public class HierarchyData
    {
        private static int created;

        public SceneObjectMono target;

        public int index;

        public int oder;

        public Sprite preview;

        public string guid => target.guid;

        public string name => target.name;

        public static HierarchyData CreateFrom(SceneObjectMono obj)
        {
            return new HierarchyData
            {
                target = obj,
                oder = created++
            };
        }
    }
}
