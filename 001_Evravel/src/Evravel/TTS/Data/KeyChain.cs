/*
 * Collects request fields in insertion order and turns them into a query-style string.
 * Collection-initializer syntax works on it because the class is enumerable and has an Add method.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Evravel.TTS.Data
{
    /// <summary>
    /// The key-value pairs of a request, in the order added; ToString gives "k=v&amp;k=v&amp;",
    /// the signing input.
    /// </summary>
    public class KeyChain : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<KeyValuePair<string, object>> pairs = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value)
        {
            pairs.Add(new KeyValuePair<string, object>(key, value));
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var pair in pairs)
            {
                // Keys and values are appended as they are, through their ToString, and duplicate
                // keys are kept. For example, Add("a",1) then Add("b","x") gives "a=1&b=x&". An
                // empty chain gives an empty string.
                sb.Append(pair.Key).Append('=').Append(pair.Value).Append('&');
            }
            return sb.ToString();
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => pairs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => pairs.GetEnumerator();
    }
}
