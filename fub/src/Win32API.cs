using System;
using System.Text;
using System.Runtime.InteropServices;

namespace fub
{
    /// <summary>
    /// Win32 API の宣言集
    /// </summary>
    public class Win32API
    {
        public const int WM_COPYDATA = 0x004A;
        public const int WM_SETTINGCHANGE = 0x001A;
        /// <summary>
        /// This is an int so it fits the int hWnd of SendMessageTimeout below.
        /// </summary>
        public const int HWND_BROADCAST = 0xFFFF;
        public const int MAPVK_VK_TO_CHAR = 2;

        public const int INTERNET_OPTION_CONNECTED_STATE = 50;
        /// <summary>
        /// These are flags for dwConnectedState and dwFlags of INTERNET_CONNECTED_INFO.
        /// </summary>
        public const int INTERNET_STATE_CONNECTED = 0x00000001;
        public const int INTERNET_STATE_DISCONNECTED_BY_USER = 0x00000010;
        public const int ISO_FORCE_DISCONNECTED = 0x00000001;

        public enum WindowsMessage
        {
            WM_VSCROLL = 0x0115,
        }

        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_ICON = 0x000000100,
            SHGFI_SYSICONINDEX = 0x000004000,
            SHGFI_SMALLICON = 0x000000001,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            /// <summary>
            /// A struct cannot declare a parameterless constructor. The argument is ignored and
            /// only makes every field start set, with empty strings instead of null.
            /// </summary>
            public SHFILEINFO(bool b)
            {
                hIcon = IntPtr.Zero; iIcon = 0; dwAttributes = 0; szDisplayName = ""; szTypeName = "";
            }
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// 260 characters is MAX_PATH. With CharSet.Auto these are character counts, so
            /// cbFileInfo must be Marshal.SizeOf of this struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            /// <summary>
            /// lpData goes out as an ANSI string. The receiver reads cbData bytes, so cbData has to
            /// count the ANSI bytes including the terminating NUL.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct INTERNET_CONNECTED_INFO
        {
            public int dwConnectedState;
            public int dwFlags;
        }

        /// <summary>
        /// size is in characters. The return value is the count copied, not counting the NUL.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// With uUnique 0 the file is created. The buffer must hold MAX_PATH characters.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern uint GetTempFileName(string lpPathName, string lpPrefixString, int uUnique, StringBuilder lpTempFileName);

        [DllImport("kernel32")]
        public static extern int GetCurrentThreadId();

        /// <summary>
        /// The high bit is set while the key is down, so a negative result means pressed.
        /// </summary>
        [DllImport("user32")]
        public static extern short GetKeyState(int nVirtKey);

        [DllImport("user32")]
        public static extern int MapVirtualKey(int uCode, int uMapType);

        [DllImport("user32")]
        public static extern bool MessageBeep(int uType);

        [DllImport("user32")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The thread id comes back as IntPtr, and lpdwProcessId may be IntPtr.Zero. The result can
        /// be passed straight to AttachThreadInput.
        /// </summary>
        [DllImport("user32")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        /// <summary>
        /// A nonzero fAttach attaches and zero detaches. Every attach must be matched by a detach,
        /// or the two threads keep sharing input state.
        /// </summary>
        [DllImport("user32")]
        public static extern bool AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, int fAttach);

        [DllImport("user32")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// lParam is passed as a string, such as the section name sent with WM_SETTINGCHANGE.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessageTimeout(int hWnd, int msg, int wParam, string lParam, int fuFlags, int uTimeout, out int lpdwResult);

        /// <summary>
        /// Every context obtained here must be handed back through ImmReleaseContext with the same
        /// hWnd.
        /// </summary>
        [DllImport("imm32")]
        public static extern IntPtr ImmGetContext(IntPtr hWnd);

        [DllImport("imm32")]
        public static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

        [DllImport("imm32")]
        public static extern bool ImmSetOpenStatus(IntPtr hIMC, bool fOpen);

        [DllImport("shell32", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// pcchEscaped is the buffer size in characters going in and the written length coming out.
        /// </summary>
        [DllImport("shlwapi", CharSet = CharSet.Auto)]
        public static extern int UrlEscape(string pszURL, StringBuilder pszEscaped, ref int pcchEscaped, int dwFlags);

        [DllImport("shdocvw", CharSet = CharSet.Unicode)]
        public static extern int DoFileDownload(string pszFile);

        [DllImport("shdocvw", CharSet = CharSet.Ansi)]
        public static extern int DoOrganizeFavDlg(IntPtr hWnd, string lpszRootFolder);

        [DllImport("urlmon", CharSet = CharSet.Auto)]
        public static extern int URLDownloadToFile([MarshalAs(UnmanagedType.IUnknown)] object pCaller, string szURL, string szFileName, int dwReserved, IntPtr lpfnCB);

        [DllImport("urlmon")]
        public static extern int CoInternetSetFeatureEnabled(int featureEntry, int dwFlags, bool fEnable);

        [DllImport("wininet")]
        public static extern bool InternetSetOption(int hInternet, int dwOption, ref INTERNET_CONNECTED_INFO lpBuffer, int dwBufferLength);

        /// <summary>
        /// lpBuffer is a single int, so lpdwBufferLength must be 4 going in.
        /// </summary>
        [DllImport("wininet")]
        public static extern bool InternetQueryOption(int hInternet, int dwOption, ref int lpBuffer, ref int lpdwBufferLength);
    }
}
