using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Shared hash instances and the hashed or encoded names the download cache gives to urls.
/// </summary>
public static class CryptographyUtil
{
    /// <summary>
    /// The program's own name, mixed into every salted hash so cache names differ from a url's plain MD5.
    /// </summary>
    const string salt = "com.obmezo.peldarel";

    static MD5 mD5;
    static SHA1 sHA1;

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

    public static SHA1 SHA1_Cryptography
    {
        get
        {
            if (sHA1 == null)
            {
                sHA1 = SHA1.Create();
            }
            return sHA1;
        }
    }

    /// <summary>
    /// MD5 of the UTF-8 text followed by the salt, written as Global.Converter writes hashes.
    /// </summary>
    public static string SaltedMD5(string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text + salt);
        return Global.Converter.HashBytesToString(MD5_Cryptography.ComputeHash(bytes));
    }

    public static string EncodeBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }
}
