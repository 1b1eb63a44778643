using System;
using System.Collections;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace fub
{
	/// <summary>
	/// お気に入りフォルダ一つ分の並び。IEの並び順 (MenuOrder の Order 値) を使うときは
	/// そこに載っている順、載っていないものは後ろに、フォルダを先にして名前順で続く。
	/// </summary>
	public class CFavoritesOrder
	{
		private const string ORDER_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\MenuOrder\Favorites";

		public class FavoritesOrder
		{
			public bool isDir;
			public string MenuName;
			public string Name;
			public string Path;
		}

		private readonly string _folder;
		private readonly string _key;
		private readonly bool _useOrder;
		private readonly bool _autoMnemonic;

		/// <param name="folder">開くフォルダ</param>
		/// <param name="relativePath">お気に入りフォルダからの相対パス (並び順の検索キー)</param>
		public CFavoritesOrder(string folder, string relativePath, bool useOrder, bool autoMnemonic)
		{
			_folder = folder;
			_key = relativePath;
			_useOrder = useOrder;
			_autoMnemonic = autoMnemonic;
		}

		/// <summary>
		/// フォルダ内の項目を並べて返す。リンクフォルダは linksFolderName で表示する。
		/// フォルダが読めなければ null。
		/// </summary>
		public FavoritesOrder[] ReadFavorites(string linksFolder, string linksFolderName)
		{
			ArrayList dirs = new ArrayList();
			ArrayList files = new ArrayList();
			try
			{
				foreach (string d in Directory.GetDirectories(_folder))
					if (Visible(d)) dirs.Add(System.IO.Path.GetFileName(d));
				foreach (string f in Directory.GetFiles(_folder))
					if (Visible(f)) files.Add(System.IO.Path.GetFileName(f));
			}
			catch
			{
				return null;
			}
			// Folders and files are sorted apart, case-insensitively, so every folder comes before
			// every file.
			dirs.Sort(CaseInsensitiveComparer.Default);
			files.Sort(CaseInsensitiveComparer.Default);
			ArrayList names = new ArrayList(dirs);
			names.AddRange(files);

			// 保存された順に前へ出す (保存順に載っていないものは元の並びのまま後ろ)
			if (_useOrder)
			{
				// ReadOrder returns only the names it finds in the saved order. The rest follow in
				// the folders-first name order, and the Contains check keeps each name once.
				ArrayList ordered = ReadOrder(names);
				foreach (string name in names)
					if (!ordered.Contains(name)) ordered.Add(name);
				names = ordered;
			}

			FavoritesOrder[] result = new FavoritesOrder[names.Count];
			for (int i = 0; i < names.Count; i++)
			{
				string name = (string)names[i];
				FavoritesOrder fo = new FavoritesOrder();
				fo.Path = _folder + "\\" + name;
				fo.isDir = dirs.Contains(name);
				fo.Name = name;
				string lower = name.ToLower();
				// ".url" and ".lnk" are both four characters, so one length strips either, e.g.
				// "News.url" becomes "News".
				if (!fo.isDir && (lower.EndsWith(".url") || lower.EndsWith(".lnk")))
					fo.Name = name.Substring(0, name.Length - ".url".Length);
				if (fo.isDir && fo.Path == linksFolder)
					fo.Name = linksFolderName;
				if (_autoMnemonic)
					fo.MenuName = Mnemonic(i) + fo.Name.Replace("&", "&&");
				result[i] = fo;
			}
			return result;
		}

		private static bool Visible(string path)
		{
			return 0 == (File.GetAttributes(path) & (FileAttributes.Hidden | FileAttributes.System));
		}

		// &1～&9, &0, &A～&Z の順。37番目からは付けない
		private static string Mnemonic(int i)
		{
			if (i < 9) return "&" + (char)('1' + i) + " ";
			if (i == 9) return "&0 ";
			// Indexes 10 to 35 map to A to Z, e.g. 10 gives "&A " and 35 gives "&Z ".
			if (i < 36) return "&" + (char)('A' + i - 10) + " ";
			return "";
		}

		/// <summary>
		/// Order 値 (20バイトの見出しの最後が項目数、続いて先頭4バイトが長さの項目が並ぶ) の
		/// 項目の順に、その項目が持つ名前 (UTF-16 の長い名前) を names から拾う。
		/// </summary>
		private ArrayList ReadOrder(ArrayList names)
		{
			ArrayList ordered = new ArrayList();
			byte[] data = null;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ORDER_KEY + _key))
			{
				if (key != null) data = key.GetValue("Order") as byte[];
			}
			if (data == null || data.Length < 20) return ordered;

			// The item count is the last Int32 of the 20-byte header, at offset 16.
			int count = BitConverter.ToInt32(data, 16);
			int ofs = 20;
			for (int i = 0; i < count && ofs + 4 <= data.Length; i++)
			{
				int size = BitConverter.ToInt32(data, ofs);
				// The size includes its own 4-byte length field. A size of 4 or less, or one
				// running past the data, stops parsing.
				if (size <= 4 || data.Length < ofs + size) break;
				string found = null;
				foreach (string name in names)
				{
					// The name is matched as UTF-16 with its terminating null. "b" can still match
					// inside "ab\0", so the longest matching name is kept.
					if ((found == null || found.Length < name.Length) && Contains(data, ofs, size, Encoding.Unicode.GetBytes(name + "\0")))
						found = name;
				}
				if (found != null && !ordered.Contains(found)) ordered.Add(found);
				ofs += size;
			}
			return ordered;
		}

		private static bool Contains(byte[] data, int start, int length, byte[] pattern)
		{
			// The search stays within the item's own bytes, [start, start + length).
			for (int i = start; i + pattern.Length <= start + length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return true;
			}
			return false;
		}
	}
}
