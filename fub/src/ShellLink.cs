using System;
using System.IO;
using System.Text;

namespace fub
{
	/// <summary>
	/// ショートカット (.lnk) の読み取り
	/// </summary>
	public class ShellLink
	{
		private const int HasLinkTargetIDList = 0x01;
		private const int HasLinkInfo = 0x02;
		private const int HasName = 0x04;
		private const int HasRelativePath = 0x08;
		private const int IsUnicode = 0x80;

		/// <summary>
		/// リンク先のパス。LinkInfo のローカルパスを優先し、なければ相対パスを .lnk のフォルダから
		/// たどる。読めなければ null。
		/// </summary>
		public static string GetLinkPath(string linkPath)
		{
			try
			{
				byte[] d = File.ReadAllBytes(linkPath);
				// A shortcut header is 0x4C bytes and starts with its own size. Anything shorter
				// or different is not a shortcut.
				if (d.Length < 0x4C || BitConverter.ToInt32(d, 0) != 0x4C)
				{
					return null;
				}
				int flags = BitConverter.ToInt32(d, 0x14);
				int pos = 0x4C;
				if (0 != (flags & HasLinkTargetIDList))
				{
					// The ID list starts with a 2-byte size that does not count itself.
					pos += 2 + BitConverter.ToUInt16(d, pos);
				}
				if (0 != (flags & HasLinkInfo))
				{
					int info = pos;
					pos += BitConverter.ToInt32(d, info);
					// VolumeIDAndLocalBasePath
					if (0 != (BitConverter.ToInt32(d, info + 8) & 1))
					{
						// A LinkInfo header of 0x24 bytes or more also carries Unicode offsets,
						// which are preferred over the ANSI ones.
						if (0x24 <= BitConverter.ToInt32(d, info + 4))
						{
							return ReadZ(d, info + BitConverter.ToInt32(d, info + 28), true) + ReadZ(d, info + BitConverter.ToInt32(d, info + 32), true);
						}
						return ReadZ(d, info + BitConverter.ToInt32(d, info + 16), false) + ReadZ(d, info + BitConverter.ToInt32(d, info + 24), false);
					}
				}
				if (0 != (flags & HasRelativePath))
				{
					int width = (0 != (flags & IsUnicode)) ? 2 : 1;
					if (0 != (flags & HasName))
					{
						pos += 2 + BitConverter.ToUInt16(d, pos) * width;
					}
					int count = BitConverter.ToUInt16(d, pos);
					string relative = (width == 2) ? Encoding.Unicode.GetString(d, pos + 2, count * 2) : Encoding.Default.GetString(d, pos + 2, count);
					// The separator is kept. For "C:\a\b.lnk" and "..\c.exe" this gives
					// "C:\a\..\c.exe". With no separator the index is -1 + 1 = 0, so the relative
					// path is returned as it stands.
					return linkPath.Substring(0, linkPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1) + relative;
				}
			}
			catch
			{
			}
			// Truncated or malformed data throws while reading, and the catch turns that into
			// null.
			return null;
		}

		// offset から NUL までの文字列
		private static string ReadZ(byte[] d, int offset, bool unicode)
		{
			int end = offset;
			if (unicode)
			{
				while (d[end] != 0 || d[end + 1] != 0) end += 2;
				return Encoding.Unicode.GetString(d, offset, end - offset);
			}
			while (d[end] != 0) end++;
			return Encoding.Default.GetString(d, offset, end - offset);
		}
	}
}
