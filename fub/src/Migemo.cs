using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace fub
{
    /// <summary>
    /// C/Migemo (migemo.dll) でローマ字の検索語から日本語にもマッチする正規表現を作る
    /// </summary>
    public class Migemo : IDisposable
    {
        [DllImport("migemo.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr migemo_open(string dict);

        [DllImport("migemo.dll")]
        private static extern int migemo_is_enable(IntPtr obj);

        [DllImport("migemo.dll")]
        private static extern IntPtr migemo_query(IntPtr obj, byte[] query);

        [DllImport("migemo.dll")]
        private static extern void migemo_release(IntPtr obj, IntPtr str);

        [DllImport("migemo.dll")]
        private static extern void migemo_close(IntPtr obj);

        private IntPtr _migemo;
        private Encoding _encoding;

        /// <summary>
        /// 辞書(migemo-dict)を読み込む。.dat ファイルは辞書と同じフォルダから読まれる。
        /// </summary>
        public Migemo(string dictpath)
        {
            // Backslashes become the platform separator before the path is used for both the file
            // read and migemo_open.
            dictpath = dictpath.Replace('\\', Path.DirectorySeparatorChar);
            // The whole dictionary is read once just to choose the encoding. A missing or
            // unreadable file throws here, before any native handle exists.
            _encoding = DictionaryEncoding(File.ReadAllBytes(dictpath));
            _migemo = migemo_open(dictpath);
            // Dispose closes a handle that opened but is not enabled, and does nothing for a zero
            // handle.
            if (_migemo == IntPtr.Zero || migemo_is_enable(_migemo) == 0)
            {
                Dispose();
                throw new IOException("Migemo辞書を読み込めません: " + dictpath);
            }
        }

        /// <summary>
        /// 検索語を正規表現に変換する。問い合わせと結果は辞書の文字コードで渡す。
        /// </summary>
        public string Query(string word)
        {
            // The query is passed as raw bytes in the dictionary's encoding, so the "\0" marks the
            // end of the string for the native side.
            byte[] query = _encoding.GetBytes(word + "\0");
            IntPtr result = migemo_query(_migemo, query);
            // When no result comes back, the word itself is returned as the pattern.
            if (result == IntPtr.Zero)
                return word;
            try
            {
                int len = 0;
                while (System.Runtime.InteropServices.Marshal.ReadByte(result, len) != 0) len++;
                byte[] bytes = new byte[len];
                System.Runtime.InteropServices.Marshal.Copy(result, bytes, 0, len);
                return _encoding.GetString(bytes);
            }
            finally
            {
                // Releasing in finally frees the native string even if decoding throws.
                migemo_release(_migemo, result);
            }
        }

        public void Dispose()
        {
            if (_migemo != IntPtr.Zero)
            {
                migemo_close(_migemo);
                // Clearing the handle makes a second Dispose do nothing.
                _migemo = IntPtr.Zero;
            }
        }

        // 辞書は UTF-8、EUC-JP、Shift_JIS のいずれか。EUC-JP には 0x80-0xA0 のうち 0x8E/0x8F 以外の
        // バイトが現れない。
        private static Encoding DictionaryEncoding(byte[] dict)
        {
            try
            {
                // The strict decoder throws on any invalid UTF-8 sequence, so reaching the return
                // means the file is valid UTF-8. Pure ASCII and an empty file also land here.
                new UTF8Encoding(false, true).GetCharCount(dict);
                return Encoding.UTF8;
            }
            catch (ArgumentException) { }
            foreach (byte b in dict)
            {
                // Code page 932 is Shift_JIS. A byte such as 0x82, a common Shift_JIS lead byte,
                // cannot appear in EUC-JP, so the first such byte decides.
                if (0x80 <= b && b <= 0xA0 && b != 0x8E && b != 0x8F)
                    return Encoding.GetEncoding(932);
            }
            // Without any such byte, code page 51932, EUC-JP, is assumed.
            return Encoding.GetEncoding(51932);
        }
    }
}
