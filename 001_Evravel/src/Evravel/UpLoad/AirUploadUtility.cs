/*
 * Wraps a native upload library through P/Invoke. The first instance constructed creates one
 * static context that every instance then shares, while each instance holds its own upload handle.
 * A typical run, as in Upload, is: construct, UploadAlloc, set server options and configs, attach
 * a file, then UploadStart. UploadStop, UploadResetInputs and UploadFree act on the same handle
 * afterwards. Dispose releases the shared context for all instances, and Reinit or a new
 * constructor call creates it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evravel.UpLoad
{
    [Obsolete]
    public class AirUploadUtility
    {

        private const string DLLName = "AirUpload.dll";

        /// <summary>
        /// Shared by every instance; zero means no context exists yet, which the constructor,
        /// Reinit and Dispose all test.
        /// </summary>
        private static IntPtr _ctx = IntPtr.Zero; //上下文地址

        /// <summary>
        /// Passed to the native SetDLLPath only on non-Unix platforms; it stays null unless the
        /// caller assigns it.
        /// </summary>
        public string DLLPath;       //AirUpload所在的路径。一般为AIR Library目录。

        /// <summary>
        /// Zero until UploadAlloc stores the native handle; SetConfigs does nothing while it is
        /// zero.
        /// </summary>
        public IntPtr              UploadID   = IntPtr.Zero;   //上传上下文地址。

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern IntPtr CreateExtensionContext(string extensionID, string contextType);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void DisposeExtensionContext(IntPtr ctx);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern IntPtr SetDLLPath(IntPtr ctx, string dllPath);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadSetConfigs(IntPtr ctx, IntPtr uploadID, string key, string value);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadSetServerOptions(IntPtr ctx, IntPtr uploadID, string key, string value);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadSetPostOptions(IntPtr ctx, IntPtr uploadID, string key, string value);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern IntPtr UploadAlloc(IntPtr ctx);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadStart(IntPtr ctx, IntPtr uploadID);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadStop(IntPtr ctx, IntPtr uploadID);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadFree(IntPtr ctx, IntPtr uploadID);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadResetInputs(IntPtr ctx, IntPtr uploadID);

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern string UploadGetPostOptions(IntPtr ctx, IntPtr uploadID, string key);

        //上传函数
        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        static private extern void UploadInputData(IntPtr ctx, IntPtr uploadID, string type, string key, string contentType, string path);

        /// <summary>
        /// Uploads one file using the host and signed policy fields from data, and returns the
        /// empty string assigned to test; nothing from the native calls feeds into that result.
        /// </summary>
        public static string Upload(string pptfile,PolicyResponseData data)
        {
            string test = "";
            var upload = new AirUploadUtility();


            // Allocation must come first, because SetConfigs below returns early while UploadID is
            // still zero.
            upload.UploadAlloc();

            //通过文件输入
            var fileInput = new { filePath = pptfile };
            // The host goes in as the server option domain_url.
            upload.SetUrls(new Dictionary<string, string>{
                {"domain_url",data.host}
            });
            upload.SetConfigs(new Dictionary<string, string>{
                {"alios","1" },
                {"callback",data.policy.callback},
                {"key",       data.policy.key},
                {"OSSAccessKeyId",data.policy.OSSAccessKeyId},
                {"policy",data.policy.policy},
                {"signature",data.policy.signature},
                {"success_action_status",data.policy.success_action_status}
            });
            // Registers the file as the file-typed input with key data_from_file and the
            // octet-stream default content type.
            upload.UploadSetFile(fileInput.filePath);
            upload.UploadStart();
            return test;
        }

        /// <summary>
        /// Creates the shared context only when none exists, so later instances reuse it.
        /// </summary>
        public AirUploadUtility()
        {
            //如果第一次实例化，则先创建
            if (_ctx == IntPtr.Zero)
            {
                _ctx = CreateExtensionContext("com.obmezo.Upload", "");
            }
        }

        public void SetDLLPath()
        {
            // On Unix-family platforms, macOS included, the native path is not set at all.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                //MacOSX
                return;
            }
            else
            {
                SetDLLPath(_ctx, DLLPath);
            }
        }

        public void SetConfigs(Dictionary<string, string> configs)
        {
            // Without an allocated handle the configs are dropped silently; SetUrls and SetPosts
            // below make no such check.
            if (this.UploadID == IntPtr.Zero) return;
            foreach (var key in configs.Keys)
            {
                UploadSetConfigs(_ctx, this.UploadID, key, configs[key]);
            }
        }


        public void SetUrls(Dictionary<string, string> urls)
        {
            foreach (var key in urls.Keys)
            {
                UploadSetServerOptions(_ctx, this.UploadID, key, urls[key]);
            }
        }

        public void SetPosts(Dictionary<string, string> posts)
        {
            foreach (var key in posts.Keys)
            {
                UploadSetPostOptions(_ctx, this.UploadID, key, posts[key]);
            }
        }


        public IntPtr UploadAlloc()
        {
            // The new handle is both stored on this instance and returned.
            return this.UploadID = UploadAlloc(_ctx);
        }

        public void UploadStart()
        {
            UploadStart(_ctx, this.UploadID);
        }

        public void UploadStop()
        {
            UploadStop(_ctx, this.UploadID);
        }

        public void UploadFree()
        {
            UploadFree(_ctx, this.UploadID);
        }

        public void UploadResetInputs()
        {
            UploadResetInputs(_ctx, this.UploadID);
        }
        public string UploadGetPostOptions(string key)
        {
            return UploadGetPostOptions(_ctx, this.UploadID, key);
        }

        public void UploadSetFile(string path, string contentType = "application/octet-stream")
        {
            UploadInputData(_ctx, this.UploadID, "file", "data_from_file", contentType, path);
        }

        /// <summary>
        /// Releases the static context, not this instance's upload handle, so it affects every
        /// instance; zeroing it lets a later constructor or Reinit create a fresh one.
        /// </summary>
        public void Dispose()
        {
            if (_ctx != IntPtr.Zero)
            {
                DisposeExtensionContext(_ctx);
                _ctx = IntPtr.Zero;
            }
        }

        //全局重新创建一个环境。
        public void Reinit()
        {
            //如果第一次实例化，则先创建
            if (_ctx == IntPtr.Zero)
            {
                // Same check as the constructor: a context is created only if Dispose has cleared
                // the previous one or none was ever made.
                _ctx = CreateExtensionContext("com.obmezo.Upload", "");
            }
        }


    }
}
