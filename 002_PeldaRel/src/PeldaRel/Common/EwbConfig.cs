/*
 * Keeps string key/value pairs in an RC4-encrypted JSON file, sysdat.dat under
 * Storage.DocumentRoot, and uses them for an auto-login token and a login password. The
 * constructor sets up the cipher and path and loads the file once. After that, Read works only on
 * the in-memory ewbcs array, and every Write updates that array and rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using HinxCor.Security;
namespace PeldaRel.Common
{
    public class EwbConfig
    {
        private static string key_atoLgTk = "atoLgTk";
        private static string key_atopwd = "atoPwcode";
        private readonly string ds;
        private readonly RC4 irc;
        private readonly Dictionary<string, string> kvs;
        public EwbConfig()
        {
            string pw = "CONFIG_ENCRYPTION_KEY_PLACEHOLDER";
            RC4 rc = new RC4(Encoding.UTF8, pw);
            ds = Path.Combine(Storage.DocumentRoot, "sysdat.dat");
            irc = rc;
            kvs = new Dictionary<string, string>();
            tryRead();
        }
        private class ewbc
        {
            public string key;
            public string value;
        }
        /// <summary>
        /// Holds every entry and stays null until a read succeeds or the first Write. Lookups take
        /// the first entry whose key matches.
        /// </summary>
        private ewbc[] ewbcs = null;
        private void tryRead()
        {
            if(File.Exists(ds))
            {
                try
                {
                    byte[] ds_bts = File.ReadAllBytes(ds);
                    // The decrypted data is parsed as a JSON array of ewbc. Any failure in
                    // reading, decrypting or parsing is caught below and leaves ewbcs as it was.
                    var config = VisionHelper.ToObject<ewbc[]>(irc.Decrypt(ds_bts));
                    var configs = new List<ewbc>();
                    // Loaded entries are appended after any entries already in memory rather than
                    // replacing them.
                    if (ewbcs != null)
                    {
                        configs.AddRange(ewbcs);
                    }
                    configs.AddRange(config);
                    ewbcs = configs.ToArray();
                }
                catch
                {
                    EvravelDebug.TipsWarning("Read Config failure");
                }
            }
        }
        private void tryWrite()
        {
            var dir = Path.GetDirectoryName(ds);
            if(!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            try
            {
                // An empty set writes nothing, so an existing file is left untouched.
                if (ewbcs == null || ewbcs.Length == 0) { return; }
                string ms = VisionHelper.ToJson(ewbcs, false);
                byte[] mjbs = Encoding.UTF8.GetBytes(ms);
                var miws = irc.encrypt(mjbs);
                File.WriteAllBytes(ds, miws);
            }
            catch
            {
                EvravelDebug.TipsWarning("Write Config failure");
            }
        }
        public string Read(string k)
        {
            // A missing key and an unloaded store both return string.Empty, so callers cannot tell
            // an absent key from an empty value.
            if (ewbcs == null) { return string.Empty; }
            var vx= ewbcs.Where(e => string.Equals(e.key, k)).FirstOrDefault();
            if (vx != null) {
                return vx.value;
            }
            return string.Empty;
        }

        public void Write(string k,string v)
        {
            if (ewbcs == null)
            {
                ewbcs = new ewbc[0];
            }
            var vx = ewbcs.Where(e => string.Equals(e.key, k)).FirstOrDefault();
            // An unknown key is appended to a new copy of the array and a known key is updated in
            // place. Either way the full set is saved immediately.
            if (vx == null)
            {
                vx = new ewbc { key=k,value=v }; 
                var lst = new List<ewbc>(ewbcs);
                lst.Add(vx);
                ewbcs = lst.ToArray();
            }
            vx.value = v;
            tryWrite();
        }

        internal void SetAutoLoginToken(string token)
        {
            this.Write(key_atoLgTk, token);
        }

        internal string GetAutoLoginToken()
        {
            return this.Read(key_atoLgTk);
        }

        internal string GetLoginPwd()
        {
            return this.Read(key_atopwd);
        }

        internal void SetLoginPwd(string pwd)
        {
            this.Write(key_atopwd, pwd);
        }
    }
}
