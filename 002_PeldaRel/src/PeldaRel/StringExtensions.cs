using System;

namespace PeldaRel
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the text is Base64; bytes then holds what it encodes, otherwise null.
        /// </summary>
        public static bool TryValidBase64String(this string text, out byte[] bytes)
        {
            try
            {
                bytes = Convert.FromBase64String(text);
                return true;
            }
            catch (FormatException)
            {
                bytes = null;
                return false;
            }
        }
    }
}
