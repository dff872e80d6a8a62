/*
 * Hashes a file's bytes with MD5, streaming them from disk, and returns the 32-character lowercase
 * hex digest.
 */
using System;
using System.Security.Cryptography;

namespace Evravel.Utils
{
    static class Md5Util
    {
        public static string ComputeFromFile(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = System.IO.File.OpenRead(filePath))
                {
                    // BitConverter gives "AB-CD-..."; removing the dashes and lowering the case
                    // yields "abcd...".
                    return BitConverter.ToString(md5.ComputeHash(stream))
                        .Replace("-", "")
                        .ToLowerInvariant();
                }
            }
        }
    }
}
