/*
 * The same tree as SceneObject, but for SceneObjectScreen components: adding one sets the child's
 * Root and moves its transform under this node's Root.
 */
using System.Collections.Generic;

public abstract class SceneObject2D
{
    private List<SceneObject2D> m_Childs;
    public List<SceneObject2D> Children => m_Childs;
    public SceneObjectScreen Root;
    public SceneObject2D()
    {
        m_Childs = new List<SceneObject2D>();
    }

    internal void Add(SceneObjectScreen obj)
    {
        var item = obj.sceneObject;
        item.Root = obj;
        // This node needs a Root before adding; otherwise the child keeps its current transform
        // parent but is still listed.
        if(Root)
            obj.transform.SetParent(Root.transform);
        m_Childs.Add(item);
    }
}
