// Stand-in for the ZenFulcrum Embedded Browser's JSON value (ZenFulcrum.EmbeddedBrowser.JSONNode):
// a value passed between the program and a page's scripts, written out as JSON text.
using System.Globalization;
using System.Text;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class JSONNode
    {
        readonly object value;

        /// <summary>An undefined value.</summary>
        public JSONNode() { }

        public JSONNode(string value) { this.value = value; }

        /// <summary>The value as JSON text: a quoted, escaped string, or null when undefined.</summary>
        public string AsJSON
        {
            get
            {
                if (value == null) return "null";
                var s = (string)value;
                var sb = new StringBuilder("\"");
                foreach (var c in s)
                {
                    switch (c)
                    {
                        case '"': sb.Append("\\\""); break;
                        case '\\': sb.Append("\\\\"); break;
                        case '\n': sb.Append("\\n"); break;
                        case '\r': sb.Append("\\r"); break;
                        case '\t': sb.Append("\\t"); break;
                        case '\b': sb.Append("\\b"); break;
                        case '\f': sb.Append("\\f"); break;
                        default:
                            if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                            else sb.Append(c);
                            break;
                    }
                }
                return sb.Append('"').ToString();
            }
        }
    }
}
