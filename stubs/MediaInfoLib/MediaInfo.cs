// Stand-in for MediaInfo's C# wrapper (MediaInfoLib.MediaInfo): the same calls, made to the
// MediaInfo library of the system (Debian's libmediainfo0v5, libmediainfo.so.0) through its
// UTF-8 C interface. Without that library every call throws DllNotFoundException.
using System;
using System.Runtime.InteropServices;

namespace MediaInfoLib
{
    public enum StreamKind { General, Video, Audio, Text, Other, Image, Menu }

    public enum InfoKind { Name, Text, Measure, Options, NameText, MeasureText, Info, HowTo }

    public class MediaInfo
    {
        const string Lib = "libmediainfo.so.0";

        [DllImport(Lib)] static extern IntPtr MediaInfoA_New();
        [DllImport(Lib)] static extern void MediaInfoA_Delete(IntPtr handle);
        [DllImport(Lib)] static extern UIntPtr MediaInfoA_Open(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string fileName);
        [DllImport(Lib)] static extern void MediaInfoA_Close(IntPtr handle);
        [DllImport(Lib)] static extern IntPtr MediaInfoA_Get(IntPtr handle, UIntPtr streamKind, UIntPtr streamNumber,
            [MarshalAs(UnmanagedType.LPStr)] string parameter, UIntPtr infoKind, UIntPtr searchKind);
        [DllImport(Lib)] static extern UIntPtr MediaInfoA_Count_Get(IntPtr handle, UIntPtr streamKind, IntPtr streamNumber);
        [DllImport(Lib)] static extern IntPtr MediaInfoA_Option(IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] string option, [MarshalAs(UnmanagedType.LPStr)] string value);

        readonly IntPtr handle;

        public MediaInfo()
        {
            handle = MediaInfoA_New();
        }

        ~MediaInfo()
        {
            if (handle != IntPtr.Zero) MediaInfoA_Delete(handle);
        }

        /// <summary>Reads the file's description; 1 when the file could be read, 0 when not.</summary>
        public int Open(string fileName) => (int)MediaInfoA_Open(handle, fileName);

        public void Close() => MediaInfoA_Close(handle);

        /// <summary>One field of one stream, e.g. Get(StreamKind.Audio, 0, "Duration"); empty when absent.</summary>
        public string Get(StreamKind streamKind, int streamNumber, string parameter, InfoKind kindOfInfo = InfoKind.Text, InfoKind kindOfSearch = InfoKind.Name) =>
            Marshal.PtrToStringAnsi(MediaInfoA_Get(handle, (UIntPtr)(uint)streamKind, (UIntPtr)(uint)streamNumber, parameter,
                (UIntPtr)(uint)kindOfInfo, (UIntPtr)(uint)kindOfSearch)) ?? "";

        /// <summary>How many streams of the kind the file has.</summary>
        public int Count_Get(StreamKind streamKind) => (int)MediaInfoA_Count_Get(handle, (UIntPtr)(uint)streamKind, (IntPtr)(-1));

        public string Option(string option, string value = "") =>
            Marshal.PtrToStringAnsi(MediaInfoA_Option(handle, option, value)) ?? "";
    }
}
