/*
 * GetId formats a new GUID without hyphens. The random strings map each cryptographic random byte
 * to one of 36 characters, one byte per requested character.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 生成对象, 文件和片段使用的唯一标识. 结果只含小写字母和数字, 可以直接用在文件名里.
/// </summary>
public static class UidGenerator
{
    const string chars = "0123456789abcdefghijklmnopqrstuvwxyz";

    static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    /// <summary> 完整的唯一标识 (32位十六进制) </summary>
    public static string GetId()
    {
        return Guid.NewGuid().ToString("N");
    }

    /// <summary> 短标识: 12位随机字母和数字 </summary>
    public static string GetShortId()
    {
        return GetRamString(12);
    }

    /// <summary> 指定长度的随机字母和数字 </summary>
    public static string GetRamString(int length = 8)
    {
        byte[] bytes = new byte[length];
        lock (random)
        {
            random.GetBytes(bytes);
        }
        StringBuilder sb = new StringBuilder(length);
        foreach (byte b in bytes)
        {
            // With 256 byte values spread over 36 characters, '0' to '3' each come from eight byte
            // values and the others from seven, since 256 = 7 × 36 + 4.
            sb.Append(chars[b % chars.Length]);
        }
        return sb.ToString();
    }
}
