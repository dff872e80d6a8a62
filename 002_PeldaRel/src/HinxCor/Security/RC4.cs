using System.Text;

namespace HinxCor.Security
{
    /// <summary>
    /// RC4 stream cipher with a text key; encrypting and decrypting are the same operation. Text
    /// is converted with the given encoding (UTF-8 by default).
    /// </summary>
    public class RC4
    {
        readonly Encoding encoding;
        readonly byte[] key;

        public RC4(string key) : this(Encoding.UTF8, key)
        {
        }

        public RC4(Encoding encoding, string key)
        {
            this.encoding = encoding;
            this.key = encoding.GetBytes(key);
        }

        public byte[] encrypt(byte[] data)
        {
            var s = new byte[256];
            for (int i = 0; i < 256; i++) s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                (s[i], s[j]) = (s[j], s[i]);
            }
            var output = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                (s[i], s[j]) = (s[j], s[i]);
                output[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return output;
        }

        public string Decrypt(byte[] data)
        {
            return encoding.GetString(encrypt(data));
        }
    }
}
