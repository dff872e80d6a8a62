/*
 * Keeps the list of used colors in memory. The list is loaded from a binary file in the
 * constructor and saved in Dispose. The file holds an Int32 count, then four floats (r, g, b, a)
 * for each color, converted through ColorProperties. Dispose writes at most the 26 newest colors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
/// <summary>
/// 颜色管理器
/// </summary>
public class ColorCollection : IColorCollection, IDisposable
{
    private List<Color> colors;

    /// <summary>
    /// 拿到统计的颜色数量
    /// </summary>
    public int Count => colors.Count;


    public ColorCollection()
    {
        colors = new List<Color>();
        // With no file the list starts empty. If any read fails, the colors read so far stay in
        // the list, the error is logged and the file is deleted, so the next load starts clean.
        if (File.Exists(ColorFileDat))
        {
            try
            {
                using (FileStream fileStream = File.OpenRead(ColorFileDat))
                using (BinaryReader reader = new(fileStream))
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var item = new ColorProperties
                        {
                            r = reader.ReadSingle(),
                            g = reader.ReadSingle(),
                            b = reader.ReadSingle(),
                            a = reader.ReadSingle()
                        };
                        colors.Add(item.ToColor());
                    }
                }
            }
            catch
            {
                Debug.LogError("Read color usage fail,");
                File.Delete(ColorFileDat);
            }

        }
    }

    public bool AddColor(Color color)
    {
        // A color already in the list is rejected and keeps its old position; it is not moved to
        // the end.
        if (colors.Contains(color)) { return false; }
        colors.Add(color);
        return true;
    }


    public bool AddColors(params Color[] colors)
    {
        bool allSucc = true;
        // The &= operator does not short-circuit, so every color is still tried; the result is
        // true only if all of them were new.
        for (int i = 0; i < colors.Length; i++) { allSucc &= AddColor(colors[i]); }
        return allSucc;
    }

    public void Dispose()
    {
        // An empty list writes nothing and leaves any existing file as it is.
        if (colors.Count > 0)
        {
            int myRecordCount = 0;
            if (colors.Count > 26)
            {
                myRecordCount = 26;
            }
            else
            {
                myRecordCount = colors.Count;
            }

            ColorProperties[] dat = new ColorProperties[myRecordCount];

            // min is the index of the oldest color kept: with 30 colors, min = 4 and colors[4..29]
            // are written in order.
            int min = colors.Count - myRecordCount;


            for (int i = 0; i < myRecordCount; i++)
            {
                dat[i] = new ColorProperties(colors[i + min]);
            }

            // FileMode.OpenOrCreate does not truncate, so the old file is emptied first; otherwise
            // a shorter list would leave old bytes at the end.
            if (File.Exists(ColorFileDat))
            {
                File.WriteAllText(ColorFileDat, string.Empty);
                Thread.Sleep(50);
            }

            using (FileStream fileStream = new(ColorFileDat, FileMode.OpenOrCreate))
            using (BinaryWriter writer = new(fileStream))
            {
                writer.Write(dat.Length);
                foreach (var item in dat)
                {
                    writer.Write(item.r);
                    writer.Write(item.g);
                    writer.Write(item.b);
                    writer.Write(item.a);
                }
                writer.Flush();
            }
        }
    }

    public Color GetColor(int index)
    {
        if (index >= 0 && index < colors.Count)
        {
            return colors[index];
        }

        // An index out of range returns a default Color, with every component zero, instead of
        // throwing.
        return new Color();
    }

    public Color[] GetColors() => colors.ToArray();

    [Serializable]
    private struct ColorProperties
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public ColorProperties(Color c)
        {
            this.r = c.r;
            this.g = c.g;
            this.b = c.b;
            this.a = c.a;
        }

        public Color ToColor()
        {
            return new Color(r, g, b, a);
        }
    }

    readonly string ColorFileDat = "Managed/ColorUsage.dat";
}
