/*
 * Routes loaded VisionFile objects to creation handlers keyed by the full name of their exact
 * runtime type. The constructor registers the canvas layer handler and stores the new instance as
 * lastInstance. Handle looks up the file's type and, when a handler exists, passes the file to it
 * and records the file so that isAlreadyHandled can report it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vision.MovieDirector;

/// <summary>
/// 3d数据文件接管
/// </summary>
public class VisionFileHandlerUtil
{
    internal static VisionFileHandlerUtil lastInstance;
    private Dictionary<string, IVisionFileCreateHandler> handlers;
    private List<VisionFile> fileMarkAlreadyHandled;
    public VisionFileHandlerUtil()
    {
        handlers = new Dictionary<string, IVisionFileCreateHandler>();
        fileMarkAlreadyHandled = new List<VisionFile>();
        this.AddHandler<CanvasLayerProfile>(new VisionFileCreationCanvasLayer());
        lastInstance = this;
    }
    private void AddHandler<T>(IVisionFileCreateHandler handler)
    {
        // Dictionary.Add throws on a duplicate key, so each type can have only one handler.
        handlers.Add(typeof(T).FullName, handler);
    }
    internal IVisionFileCreateHandler GetHandler(System.Type type)
    {
        return GetHandler(type.FullName);
    }
    internal IVisionFileCreateHandler GetHandler(string type)
    {
        var has = handlers.ContainsKey(type);
        if (has)
        {
            return handlers[type];
        }
        return null;
    }
    internal IVisionFileCreateHandler GetHandler<T>()
    {
        var tyString = typeof(T).FullName;
        return GetHandler(tyString);
    }


    static IEnumerable<System.Type> ListChildType(System.Type tHandle)
    {
        // IsAssignableFrom is also true for tHandle itself and for abstract or interface types, so
        // the result includes those as well as concrete subclasses.
        var derivedTypes = AppDomain.CurrentDomain
           .GetAssemblies()
           .SelectMany(s => s.GetTypes())
           .Where(p => tHandle.IsAssignableFrom(p));
        return derivedTypes;
    }
    public void Handle(VisionFile obj)
    {
        if (obj == null)
        {
            return;
        }
        // Matching uses the exact type name, so a subclass of a registered type finds no handler;
        // it is ignored silently and not recorded.
        var tyString = obj.GetType().FullName;
        if (handlers.ContainsKey(tyString))
        {
            handlers[tyString].Handle(obj);
            fileMarkAlreadyHandled.Add(obj);
        }

    }

    public bool isAlreadyHandled(VisionFile vf)
    {
        return fileMarkAlreadyHandled.Contains(vf);
    }
}
