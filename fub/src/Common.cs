using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Drawing;

namespace fub
{
    /// <summary>
    /// 共用メソッド集
    /// </summary>
    public class Common
    {
        public const String BLANK = "about:blank";
        public const String ABOUT = "about:";
        public const int      MAX_PATH = 260;
        public const int      MAX_URL_LEN = 2048;
		public const int MIGEMO_START_LENGTH = 3;

        public static void SafeClipboardCopy(String Target)
        {
            // Tries up to 5 times, 100 ms apart. Failure is ignored.
            try { Clipboard.SetDataObject(Target, true, 5, 100); }
            catch {}
        }

        public static void SafeExecute(String CommandLine) 
        {
            // The Safe* methods swallow every exception, so a failed start gives no sign to the
            // caller.
            try { Process.Start(CommandLine); }
            catch {}            
        }

        public static void SafeExecute(String CommandPath, String args)
        {
            try { Process.Start(CommandPath, args); }
            catch {}
        }

        public static void SafeExecuteSplit(String CommandLine)
        {
            try
            {
                int exepos;
				// Nothing runs unless ".exe" appears after the first character.
				if (0 < (exepos = CommandLine.ToLower().IndexOf(".exe")))
				{
					// .exeを含んでいれば、exeファイルのパスとパラメータに分解して実行
					int sppos;
					// The first space after ".exe" splits path from parameters, e.g. "\"C:\\a
					// b\\x.exe\" -f" gives the path "\"C:\\a b\\x.exe\"" and the parameter "-f".
					if (0 < (sppos = CommandLine.IndexOf(' ', exepos)))					
					{
						String path = CommandLine.Substring(0, sppos);
						String param = CommandLine.Substring(sppos + 1);
						ProcessStartInfo psi = new ProcessStartInfo(path, param);
						psi.ErrorDialog = true;
						// The quotes are removed only for the working-directory lookup.
						// ProcessStartInfo keeps the quoted path.
						if (path.StartsWith("\"") && path.EndsWith("\""))
						{
							// 先頭と最後の二重引用符を取り除く
							path = path.Trim('"');
						}
						psi.WorkingDirectory = Path.GetDirectoryName(path);
						Process.Start(psi);
					}
					else
					{
						// パラメータが無ければ、そのまま実行
						String path = CommandLine.Trim('"');
						ProcessStartInfo psi = new ProcessStartInfo(path);
						psi.ErrorDialog = true;
						psi.WorkingDirectory = Path.GetDirectoryName(path);
						Process.Start(psi);
					}
				}
			}
			catch { }
		}

        public static string GetSourceEditor()
		{
			String cmd_editor = "notepad.exe";

			// HKCUあるならそちらから見る
			using (RegistryKey r_key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\View Source Editor\\Editor Name"))
			{
				if (r_key != null) 
				{
                    // レジストリからソースビューア取得
					cmd_editor = (String)r_key.GetValue("", cmd_editor);
					r_key.Close();
				}
	            else
				{
					using(RegistryKey l_key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\View Source Editor\\Editor Name"))
					{
						if (l_key != null)
						{	// レジストリからソースビューア取得
							cmd_editor = (String)l_key.GetValue("", cmd_editor);
							l_key.Close();
						}
					}
				}
			}

            return cmd_editor;
		}

        public static String CreateTempFile()
        {
            return CreateTempFile("fub");
        }

        public static String CreateTempFile(string tmpid)
        {
            String file = null;
            try
            {
                StringBuilder path = new StringBuilder(Common.MAX_PATH);
                // Temp files go in a folder under the program's startup directory, which is
                // created if absent.
                string tmpstorage = Application.StartupPath + "\\~fub_TemporaryFiles";
                if (!Directory.Exists(tmpstorage)) { Directory.CreateDirectory(tmpstorage); }
                // Unique value 0 makes the API create the file itself. Any exception gives null.
                Win32API.GetTempFileName(Application.StartupPath + "\\~fub_TemporaryFiles", tmpid, 0, path);
                file = path.ToString();
            }
            catch { } 

            return file;
        }

        public static String CreateRandomFileName(String DirPath, String prefix, String ext)
        {
            Random rnd = new Random();

            if (!Directory.Exists(DirPath))
                return null;

            // Gives up after 1024 tries and returns null. DirPath must end with a separator, since
            // the name is appended directly.
            for(int cnt = 0;cnt < 1024;cnt++)
            {
                // Next(1, 99999) yields 1 to 99998.
                int    rnum = rnd.Next(1, 99999);
                String name = prefix + string.Format("{00000}",rnum) + ext;
                if (!File.Exists(DirPath + name))
                    return name;
            }
            return null;
        }

		public static string ReplaceInvalidFileName(string target)
		{
			// Comma and semicolon are replaced too, although they are legal in file names.
			target = target.Replace("\\", "-");
			target = target.Replace("/", "-");
			target = target.Replace(":", "-");
			target = target.Replace(",", "-");
			target = target.Replace(";", "-");
			target = target.Replace("*", "-");
			target = target.Replace("?", "-");
			target = target.Replace("\"", "-");
			target = target.Replace("<", "-");
			target = target.Replace(">", "-");
			target = target.Replace("|", "-");

			return target;
		}

        public static String GetUrlFromArg(String arg)
        {
            // Other paths come back unchanged. A .url file without a URL gives "", while
            // GetUrlFromFile gives null.
            if (!arg.ToLower().EndsWith(".url")) { return arg; }
         
            StringBuilder sb = new StringBuilder(Common.MAX_URL_LEN);
            Win32API.GetPrivateProfileString("InternetShortcut","URL","",sb,sb.Capacity,arg); 

            if (0 < sb.Length) { return sb.ToString(); }
            return "";
        }

        public static String GetUrlFromFile(String path)
        {
            if (path == null) { return null; }
            if (!path.ToLower().EndsWith(".url")) { return null; }
         
            StringBuilder sb = new StringBuilder(Common.MAX_URL_LEN);
            Win32API.GetPrivateProfileString("InternetShortcut","URL","",sb,sb.Capacity,path); 

            if (0 < sb.Length) { return sb.ToString(); }
            return null;
        }

        public static bool IsNull(String Target)
        {
            if ( ( Target == null ) || ( "" == Target ) )
                return true;
            return false ;
        }

        public static bool StrMatch(String pattern, String target)
        { 
            // The '\0' appended to each string marks its end, so the recursion can look one
            // character ahead without bounds checks. Input containing '\0' ends there.
            return StrMatch(new StringBuilder(pattern + '\0'), new StringBuilder(target + '\0'), 0, 0); 
        } 

        //----------------------------------------------------------- 
        //   StrMatch() 
        //         <R> true:match false:not match 
        // 
        //  except '*' '?' 
        //----------------------------------------------------------- 
        private static bool StrMatch(StringBuilder pattern, StringBuilder target, int nP, int nT) 
        { 
            switch (pattern[nP]) 
            { 
                case '\0': 
                    return ('\0' == target[nT]); 
                case '*': 
                    // A trailing '*' matches whatever remains.
                    if (pattern[nP+1] == '\0') { return true; } 

                    // '*' first tries matching nothing, then consumes one target character. Many
                    // '*' can make this very slow.
                    return StrMatch(pattern, target, nP+1, nT) || 
                           ((target[nT] != '\0') && StrMatch(pattern, target, nP, nT+1)); 

                case '?': 
                    return ((target[nT] != '\0') && StrMatch(pattern, target, nP+1, nT+1)); 

                default: 
                    return ((pattern[nP] == target[nT]) && StrMatch(pattern, target, nP+1, nT+1)); 
            }
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetIcon(string strPath)
        {
            Icon 		 SmallIcon;
            try
            {
                Win32API.SHFILEINFO it = new Win32API.SHFILEINFO(true);
                IntPtr hIcon;
                int cbFileInfo = Marshal.SizeOf(it);
                Win32API.SHGFI flags =  Win32API.SHGFI.SHGFI_ICON | Win32API.SHGFI.SHGFI_SMALLICON | Win32API.SHGFI.SHGFI_SYSICONINDEX;
                Win32API.SHGetFileInfo( strPath, 0, out it, (uint)cbFileInfo,  flags);
                hIcon = it.hIcon; 
                // The icon is cloned before the shell handle is destroyed, so the returned icon
                // does not depend on that handle.
                using (Icon tmpIcon = Icon.FromHandle(hIcon))
                {
                    SmallIcon = (Icon)tmpIcon.Clone();
                }
                DestroyIcon(hIcon);
                return SmallIcon;
            }
            catch
            {}
	
            return null;
        }

        public static bool CheckContentType(String target)
        {
            String uri = target.ToLower();

            // Any '?' after the first character, as in a query string, means the URL is not
            // treated as a download.
            if (0 < target.IndexOf("?")) { return false; }

            return (
                 uri.EndsWith(".zip") || uri.EndsWith(".lzh") || uri.EndsWith(".cab") || uri.EndsWith(".rar") || uri.EndsWith(".tar") || uri.EndsWith(".gz")  ||
                 uri.EndsWith(".rm") || uri.EndsWith(".ram") || uri.EndsWith(".mpg") || uri.EndsWith(".wmv") || uri.EndsWith(".avi") || uri.EndsWith(".mp3") || uri.EndsWith(".mid") ||
                 uri.EndsWith(".msi") || uri.EndsWith(".exe") || uri.EndsWith(".dll") || uri.EndsWith(".jar") || uri.EndsWith(".js")
                );
        }

        //wildcardをregex文字列に変換
        public static String Wildcard2Regex(String pattern)
        {
            // For example, "*.jpg" becomes "^.*\.jpg$".
            return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        #region fubOpenItemEvent 項目展開要求イベントハンドラ
        //----------------------------------
        //
        //  項目展開要求イベントハンドラ
        //
        //----------------------------------
        public delegate void fubOpenItemEventHandler(object sender , fubOpenItemEvent e);
        public class fubOpenItemEvent
        {
            public String   Title;
            public String[] ItemPaths;
            public bool     IsURL;
                
            public fubOpenItemEvent(String Title, String[] ItemPaths)
            {
                this.Title      = Title;
                this.ItemPaths  = ItemPaths;
                // The title form always marks its items as URLs.
                this.IsURL      = true;
            }

            public fubOpenItemEvent(String ItemPath, bool IsURL)
            {
                this.ItemPaths = new String[1]{ItemPath};
                this.IsURL     = IsURL;
            }
        }
        #endregion

        #region fubRequestDataEvent データ提供要求イベントハンドラ
        //----------------------------------
        //
        //  データ提供要求イベントハンドラ
        //
        //----------------------------------
        public delegate void fubRequestDataEventHandler(object sender , fubRequestDataEvent e);
        public class fubRequestDataEvent
        {
            public object Data;
            
            public fubRequestDataEvent() {}
            
            public fubRequestDataEvent(object Data)
            {
                this.Data = Data;
            }

        }
        #endregion
    }
}
