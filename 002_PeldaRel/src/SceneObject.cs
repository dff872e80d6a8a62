/*
 * Abstract tree node whose children are added through their components: each child's Root is set
 * to that component, and its transform follows this node's Root.
 */
using System.Collections.Generic;

public abstract class SceneObject
{
    private List<SceneObject> m_Childs;
    public List<SceneObject> Children => m_Childs;
    public SceneObjectMono Root;
    public SceneObject()
    {
        m_Childs = new List<SceneObject>();
    }

    internal void Add(SceneObjectMono obj)
    {
        var item = obj.sceneObject;
        item.Root = obj;
        // Reparenting happens only when this node already has a Root; otherwise the child's
        // transform is left alone.
        if(Root)
            obj.transform.SetParent(Root.transform);
        m_Childs.Add(item);
    }
}
