/*
 * Keeps a string-keyed registry of IFileHandleFactory objects. RegisterFactory adds a key or
 * replaces the factory already stored under it. GetFactory returns the registered factory, or null
 * when the key is absent.
 */
using System.Collections.Generic;

/// <summary>
/// 这个工具用于为处理文件对象提供对象，类似于工厂的作用。
/// <para>你可以按关键字注册一些特殊的工厂来处理文件。</para>
/// </summary>
public class FileHandleFactoryUtil
{
    Dictionary<string, IFileHandleFactory> m_map;

    public FileHandleFactoryUtil()
    {
        m_map = new Dictionary<string, IFileHandleFactory>();
    }

    /// <summary>
    /// Unlike GetFactory, an unknown key here throws KeyNotFoundException.
    /// </summary>
    public IFileHandleFactory this[string key] { get { return m_map[key]; } }

    /// <summary>
    /// 按关键字查找已注册的工厂。
    /// <para>如果查询到最后，会出现两个结果，第一：查询到不为null的值；第二：没找到，返回null。</para>
    /// </summary>
    public IFileHandleFactory GetFactory(string match)
    {
        if (m_map.ContainsKey(match))
        {
            return this[match];
        }
        return null;
    }

    public void RegisterFactory(string pat, IFileHandleFactory factory)
    {
        if (!m_map.ContainsKey(pat))
        {
            m_map.Add(pat, default(IFileHandleFactory));
        }
        m_map[pat] = factory;
    }
}
