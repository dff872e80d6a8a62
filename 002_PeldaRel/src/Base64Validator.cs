/*
 * Reports whether a string is valid Base64 and hands back its decoded bytes; null, empty, a length
 * that is not a multiple of four, or malformed input gives false with an empty array.
 */
using System;

public class Base64Validator
{
    public static bool TryValidBase64String(string input, out byte[] datas)
    {
        datas = new byte[0];
        if (string.IsNullOrEmpty(input))
        {
            return false;
        }

        // Base64编码字符串的长度必须是4的倍数
        if (input.Length % 4 != 0)
        {
            return false;
        }

        try
        {
            datas = Convert.FromBase64String(input);

            return true;
        }
        catch (FormatException)
        {
            return false;
        }
    }
}
