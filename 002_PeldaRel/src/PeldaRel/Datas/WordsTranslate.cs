using System;

namespace PeldaRel.Datas
{
    /// <summary>
    /// One entry of a Translation asset: the key and the words shown for it. A class, so that
    /// Translation's setter edits the entry held in its list.
    /// </summary>
    [Serializable]
    public class WordsTranslate
    {
        public string Key;
        public string Words;
    }
}
