/*
 * Meta holds the identity fields shared by media files. Meta<T> adds a Data payload created with
 * new T() and sets ContentType to T's simple type name, for example "AudioMetaData". Metas<T> is a
 * plain list of such items.
 */
using FFmpegWrapper;
using System.Collections.Generic;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    public abstract class Meta
    {
        protected Meta() { }
        public string ContentType;
        public string name;
        public string md5;
        public string location;
        public string originName;
    }
    public class Meta<T> : Meta where T : new()
    {
        public T Data = new T();
        public Meta() : base()
        {
            ContentType = typeof(T).Name;
        }
    }

    public class Metas<T> where T : Meta
    {
        //介质素材
        public List<T> Items = new List<T>();//video || picture

        public static void Update(Meta meta)
        {

        }
    }
}
