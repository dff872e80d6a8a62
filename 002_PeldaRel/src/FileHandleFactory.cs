/*
 * Two ways of picking the handler for a file. The default factory finds every concrete
 * IFileHandlerFullName type by reflection and asks each in turn, while the subfolder factory only
 * asks the handlers registered for the file's folder name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
public class FileHandleFactoryDefault : IFileHandleFactory
{
    public const string __T_PARM = "MD_DEFAULT";
    List<IFileHandler> handlers = null;
    /// <summary>
    /// Creates each matching type once through its parameterless constructor; handler order follows
    /// assembly and type enumeration order.
    /// </summary>
    public FileHandleFactoryDefault()
	{
		handlers = new List<IFileHandler>();
		var  tHandle = typeof(IFileHandlerFullName);
		foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()).Where(p=>tHandle.IsAssignableFrom(p)) )
		{
			var  type2 = type;
			if (type2.IsInterface ) continue;

			IFileHandlerFullName h = Activator.CreateInstance(type2) as IFileHandlerFullName;
			if (h != null)  handlers.Add(h);
		}
	}
    /// <summary>
    /// Expects the file name in parms[0] and returns the first handler whose CanHandle accepts it,
    /// so when several match, as with "Character_a.filter.json", the earliest found wins; null for
    /// an empty name or no match.
    /// </summary>
    public IFileHandler GetHandler(object[] parms)
    {
        string  fileName = parms[0] as string;
        if (!string.IsNullOrEmpty(fileName))
        {
            for (int i = 0; i < handlers.Count ; i++)
            {
                IFileHandler hh = handlers[i];
                if (hh.CanHandle(fileName))
                {
                    return hh;
                }
            }
        }
        return null;
    }

}
public class FileHandleFactorySubFolders:IFileHandleFactory
{
    /// <summary>
    /// <para>使用文本所在的子目录进行分组 </para>
    /// raw：原始视频素材
    /// Audio ： 音频文件
    /// 
    /// </summary>
    Dictionary<string,List<IFileHandler>> handlers = new Dictionary<string, List<IFileHandler>>();
    public FileHandleFactorySubFolders()
    {
        List<IFileHandler>lists = new List<IFileHandler>();
        lists.Add(new FileHandlerRawData());
        handlers.Add("raw",lists);
        List<IFileHandler> lists2 = new List<IFileHandler>();
        lists2.Add(new FileHandlerTTSFile());
        handlers.Add("Audio", lists2);
    }
    /// <summary>
    /// Expects the folder name in parms[0] and the file name in parms[1]; an unknown folder or any
    /// exception, such as too few parameters, yields null.
    /// </summary>
    public IFileHandler GetHandler(params object[] parms)
    {
        try
        {
            string parent = parms[0] as string;
            string fileName = parms[1] as string;
            if (handlers.ContainsKey(parent))
            {
                foreach (var item in handlers[parent])
                {
                    if (item.CanHandle(fileName))
                    {
                        return item;
                    }
                }
            }
        }catch(Exception)
        {
        }
        return null;
    }
}
