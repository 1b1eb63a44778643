/*
 * Declares the COM interop needed to read the Internet Explorer URL history store. UrlHistoryClass
 * is the creatable coclass, and IUrlHistoryStg is the interface through which it is used. EnumUrls
 * on that interface yields an IEnumSTATURL, and each Next call fills a STATURL with a URL, a
 * title, UTC FILETIME stamps and flags. The two Kernel32 imports turn those stamps into readable
 * dates: first FileTimeToLocalFileTime, then FileTimeToSystemTime into SYSTEMTIME.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace callaLio
{
    /// <summary>IE History
    /// </summary> 
    [ComImport,
    Guid("3c374a40-bae4-11cf-bf7d-00aa006946ee")]
    internal class UrlHistoryClass
    {
    }

    /// <summary>
    /// The declarations for the COM class above. They are not in it, as Mono makes every method of
    /// a ComImport class a COM call (the DllImports below too).
    /// </summary>
    internal class UrlHistory
    {
        /// <summary>
        /// Splits a FILETIME, a count of 100-nanosecond intervals since 1601, into calendar fields.
        /// It returns false when it fails, for example when the value is too large to represent as
        /// a date.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "FileTimeToSystemTime", CharSet = CharSet.Auto)]
        public static extern bool FileTimeToSystemTime(
            ref System.Runtime.InteropServices.ComTypes.FILETIME FileTime,
            ref SYSTEMTIME SystemTime);

        /// <summary>
        /// Shifts a UTC FILETIME to local time. To get local calendar fields, call this first and
        /// then pass its output to FileTimeToSystemTime.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "FileTimeToLocalFileTime", CharSet = CharSet.Auto)]
        public static extern bool FileTimeToLocalFileTime(
            ref System.Runtime.InteropServices.ComTypes.FILETIME FileTime,
            ref System.Runtime.InteropServices.ComTypes.FILETIME LocalFileTime);

        /// <summary>Enumerator that list url visited
        /// </summary> 
        [ComVisible(true),
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("3C374A42-BAE4-11CF-BF7D-00AA006946EE")]
        public interface IEnumSTATURL
        {
            /// <summary>
            /// PreserveSig hands back the raw HRESULT as the int result instead of throwing.
            /// Methods must stay in native vtable order, because COM calls are dispatched by slot.
            /// For Next, 0 means all celt items were fetched and 1 means fewer were, which marks
            /// the end of the enumeration.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int Next(
                [In, MarshalAs(UnmanagedType.U4)]
                UInt32 celt,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)]
                UrlHistory.STATURL rgelt,
                [In, Out]
                UInt32 pceltFetched);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int Skip(
                [In, MarshalAs(UnmanagedType.U4)]
                UInt32 celt);

            /// <summary>
            /// Rewinds the enumerator to the first entry so that a new pass can start.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int Reset();

            /// <summary>
            /// Returns a second enumerator that keeps its own position.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int Clone(
                [MarshalAs(UnmanagedType.Interface)]
                out IEnumSTATURL ppEnum);

            //Pass unicode string in objsFilter to filter out only some specific items in the enumeration.
            //Must be terminated with two nulls.
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int SetFilter(
                [In, MarshalAs(UnmanagedType.LPWStr)]
                string poszFilter,
                [In, MarshalAs(UnmanagedType.I4)]
                UrlHistory.STATURL_QUERYFLAGS dwFlags);
        }

        [ComVisible(true),
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("3C374A41-BAE4-11CF-BF7D-00AA006946EE")]
        public interface IUrlHistoryStg
        {

            /// <summary>
            /// The same vtable-order rule applies here. AddUrl records a URL and a title with the
            /// given flags.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int AddUrl(
                [In, MarshalAs(UnmanagedType.LPWStr)]
                string pocsUrl,
                [In, MarshalAs(UnmanagedType.LPWStr)]
                string pocsTitle,
                [In, MarshalAs(UnmanagedType.I4)]
                UrlHistory.STATURLFLAGS dwFlags);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int DeleteUrl(
                [In, MarshalAs(UnmanagedType.LPWStr)]
                string pocsUrl,
                [In, MarshalAs(UnmanagedType.I4)]
                UrlHistory.STATURLFLAGS dwFlags);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int QueryUrl(
                [In, MarshalAs(UnmanagedType.LPWStr)]
                string pocsUrl,
                [In, MarshalAs(UnmanagedType.I4)]
                UrlHistory.STATURLFLAGS dwFlags,
                [MarshalAs(UnmanagedType.Interface)]
                out UrlHistory.STATURL lpSTATURL);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int BindToObject(
                [In, MarshalAs(UnmanagedType.LPWStr)]
                string pocsUrl,
                [In, MarshalAs(UnmanagedType.LPStruct)]
                UrlHistory.UUID riid,
                [MarshalAs(UnmanagedType.I4)]
                out int ppvOut);

            /// <summary>
            /// This is the entry point for listing history. The IEnumSTATURL it returns is then
            /// stepped with Next.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return:MarshalAs(UnmanagedType.I4)]
            int EnumUrls(
                [MarshalAs(UnmanagedType.Interface)]
                out IEnumSTATURL ppEnum);
        }

        /// <summary>Native win32 structure is wrapped in .NET
        /// </summary>   
        [ComVisible(false),
        StructLayout(LayoutKind.Sequential)]
        public class STATURL
        {
            /// <summary>
            /// Sequential layout means the field order must match the native STATURL: size, two
            /// string pointers, three FILETIMEs, then flags.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize = 0;
            /// <summary>
            /// Marshaled from a native UTF-16 string pointer into a managed string.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwcsUrl =null; 
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwcsTitle =null; 
            /// <summary>
            /// The stamps are UTC FILETIMEs. Convert them with the Kernel32 imports above before
            /// showing them.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastVisited = new System.Runtime.InteropServices.ComTypes.FILETIME();
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastUpdated = new System.Runtime.InteropServices.ComTypes.FILETIME();
            public System.Runtime.InteropServices.ComTypes.FILETIME ftExpires = new System.Runtime.InteropServices.ComTypes.FILETIME();
            [MarshalAs(UnmanagedType.I4)]
            public STATURLFLAGS dwFlags;
        };

        [StructLayout(LayoutKind.Sequential), ComVisible(true)]
        public class UUID
        {
            public int Data1;
            public int Data2;
            public int Data3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Data4;
        }

        public enum STATURLFLAGS
        {
            /// <summary>
            /// These are bit flags and can be combined with OR. For example, a cached top-level
            /// entry is 0x1 | 0x2 = 0x3.
            /// </summary>
            STATURLFLAG_ISCACHED = 0x1,
            STATURLFLAG_TOPLEVEL = 0x2,
        };

        public enum STATURL_QUERYFLAGS
        {
            /// <summary>
            /// These flags sit in the upper 16 bits, so they never overlap the STATURLFLAGS bits.
            /// For example, ISCACHED | TOPLEVEL gives 0x00090000.
            /// </summary>
            STATURL_QUERYFLAG_ISCACHED = 0x00010000,
            STATURL_QUERYFLAG_NOURL = 0x00020000,
            STATURL_QUERYFLAG_NOTITLE = 0x00040000,
            STATURL_QUERYFLAG_TOPLEVEL = 0x00080000,
        };

        //System Time Wrapper
        public struct SYSTEMTIME
        {
            /// <summary>
            /// Eight 16-bit fields in the native Win32 order; reordering them would scramble the
            /// date parts. wDayOfWeek counts from 0 for Sunday.
            /// </summary>
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }
    }
}
