/*
 * Scans a folder tree supplied by a subclass and registers every file it finds under two keys
 * through the inherited Add. One key is its file name, split into hyphenated groups when it has no
 * hyphen; the other is the value GetMD5 returns for its path. The constructor runs Refresh once,
 * and Refresh can be called again to pick up new files. addedFiles remembers full paths, so a file
 * already registered is skipped on later scans.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract class CustomFolderLibrary : DependencyLibrary
{
    public CustomFolderLibrary()
    {
        // C# runs field initializers before the constructor body, so addedFiles already exists
        // when this first scan runs.
        this.Refresh();
    }
    protected abstract string GetCustomFolder();
    /// <summary> The folder this library scans. </summary>
    public string FolderPath => GetCustomFolder();


    List<string> addedFiles = new List<string>();

    public void Refresh()
    {
        //get dynamic_folder_path
        string dynamic_folder_path = this.GetCustomFolder();

        // Any exception from the existence check or the directory creation is ignored here.
        try
        {
            if (!Directory.Exists(dynamic_folder_path))
            {
                Directory.CreateDirectory(dynamic_folder_path);
            }
        }
        catch
        {
        }

        //Iterate all files
        string[] all_file_names = Directory.GetFiles(dynamic_folder_path, "*", SearchOption.AllDirectories);

        if (all_file_names != null)
        {
            foreach (string file_path in all_file_names)
            {
                TryAddFile(file_path);
            }

        }
    }

    private void TryAddFile(string file)
    {
        // FullName turns relative forms of the same path into one absolute string, so the Contains
        // check below catches duplicates.
        string file_path = new FileInfo( file).FullName;

        //不一定是绝对路径，可能会重复添加的文件
        if (this.addedFiles.Contains(file_path)) return;
        addedFiles.Add(file_path);




        //特殊的 hash 做特殊处理
        //特殊 hash相关
        string fileName = Path.GetFileName(file_path);

        //如果本身就是特殊 hash，则使用原先名字。

        //不是被 - 分割的
        //则进行以  
        // 8 - 10 - 10 - 其余
        //的分割方式进行分割
        if (!fileName.Contains("-"))
        {

            int length = fileName.Length;
            // The length is taken before any insert, and hyphens go in from the highest index down
            // so earlier inserts don't shift later positions. For example,
            // "0123456789abcdef0123456789abcdef" (32 characters) becomes
            // "01234567-89abcdef01-23456789ab-cdef". Names shorter than 8 characters stay
            // unchanged.
            if (length >= 28)
            {
                fileName = fileName.Insert(28, "-");
            }


            if (length >= 18)
            {
                fileName = fileName.Insert(18, "-");
            }


            if (length >= 8)
            {
                fileName = fileName.Insert(8, "-");
            }
        }

        //添加特殊的hash名称
        this.Add(fileName, file_path);

        //添加普通filemamge auto
        string md5 = GetMD5(file_path);
        this.Add(md5, file_path);

    }
}
