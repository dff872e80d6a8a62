/*
 * Keeps a two-way map between MD5 strings and file paths. GetMD5 hashes a file on its first
 * request and records both directions through Add, so later requests for the same path read the
 * cache. ContainsMd5 retries a hash with its dashes removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using PeldaRel.ExAssets;

public class DependencyLibrary
{
    /// <summary>
    /// Hash to path; a hash maps to the most recently added path.
    /// </summary>
    private Dictionary<string, string> _dependencies;
    /// <summary>
    /// Path to hash; ContainsFile reads these keys, while containsFile scans the _dependencies
    /// values linearly.
    /// </summary>
    private Dictionary<string, string> _md5Cache;


    public DependencyLibrary()
    {
        _dependencies = new Dictionary<string, string>();
        _md5Cache = new Dictionary<string, string>();

    }

    public bool ContainsFile(string filePath)
    {
        return _md5Cache.ContainsKey(filePath);
    }
    public bool ContainsMd5(string md5)
    {
        return contains_md5(md5);
    }

    private bool contains_md5(string md5)
    {
        if (string.IsNullOrEmpty(md5))
        {
            return false;
        }

        if (!_dependencies.ContainsKey(md5))
        {
            //md5去掉横线再尝试一次,历史兼容问题
            string md5_1 = Regex.Replace(md5, "-+", "");
            // For example "ab-cd--ef" becomes "abcdef" before the second lookup.
            return _dependencies.ContainsKey(md5_1);
        }

        return true;
    }

    public bool containsFile(string filePath)
    {

        return _dependencies.ContainsValue(filePath);
    }

    public string GetFilePath(string md5)
    {
        if (_dependencies.ContainsKey(md5))
        {
            return _dependencies[md5];
        }

        return null;
    }

    protected void Add(string md5, string filepath)
    {

        if (!_dependencies.ContainsKey(md5))
        {
            _dependencies.Add(md5, string.Empty);
        }
        _dependencies[md5] = filepath;

        if (!_md5Cache.ContainsKey(filepath))
        {
            _md5Cache.Add(filepath, string.Empty);
        }
        _md5Cache[filepath] = md5;
    }

    public string GetMD5(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            return string.Empty;
        // A missing file hashes to an empty string, which is still cached, so the path keeps
        // returning empty without the disk being checked again.
        if (!_md5Cache.ContainsKey(filePath))
        {
            string md5 = GetMD5ForFile(filePath);
            Add(md5, filePath);
        }
        return _md5Cache[filePath];
    }


    /// <summary>
    /// One MD5 instance, created lazily and shared by every library instance.
    /// </summary>
    static MD5 mD5;
    public static MD5 MD5_Cryptography
    {
        get
        {
            if (mD5 == null)
            {
                mD5 = MD5.Create();
            }
            return mD5;
        }
    }

    public static string GetMD5ForFile(string fileName)
    {
        if (!File.Exists(fileName))
            return string.Empty;
        using (var sr = File.OpenRead(fileName))
        {
            return Global.Converter.HashBytesToString(MD5_Cryptography.ComputeHash(sr));          
        }
    }
}
