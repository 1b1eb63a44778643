// Stand-in for Internet Explorer's favorites tree (the ShellFavoritesNameSpace control, which an AxHost cannot show under Mono): the folders and shortcuts of a favorites folder as a tree, and the address of the one selected.
using System;
using System.IO;
using System.Windows.Forms;

namespace SHDocVw
{
	public class ShellFavoritesNameSpace : TreeView
	{
		/// <summary>
		/// Raised when the selection moves to another entry; SelectedUrl is then its address.
		/// </summary>
		public event EventHandler FavoritesSelectionChange;

		public ShellFavoritesNameSpace(string root)
		{
			if (Directory.Exists(root))
			{
				Fill(Nodes, root);
			}
		}

		/// <summary>
		/// The address of the selected shortcut; null for a folder or nothing selected.
		/// </summary>
		public string SelectedUrl
		{
			get { return (SelectedNode == null) ? null : SelectedNode.Tag as string; }
		}

		private static void Fill(TreeNodeCollection nodes, string folder)
		{
			string[] dirs = Directory.GetDirectories(folder);
			Array.Sort(dirs, StringComparer.CurrentCultureIgnoreCase);
			foreach (string dir in dirs)
			{
				Fill(nodes.Add(Path.GetFileName(dir)).Nodes, dir);
			}
			string[] files = Directory.GetFiles(folder, "*.url");
			Array.Sort(files, StringComparer.CurrentCultureIgnoreCase);
			foreach (string file in files)
			{
				nodes.Add(Path.GetFileNameWithoutExtension(file)).Tag = ReadUrl(file);
			}
		}

		// The URL= line of the [InternetShortcut] section.
		internal static string ReadUrl(string file)
		{
			bool section = false;
			foreach (string line in File.ReadAllLines(file))
			{
				string l = line.Trim();
				if (l.StartsWith("["))
				{
					section = string.Equals(l, "[InternetShortcut]", StringComparison.OrdinalIgnoreCase);
				}
				else if (section && l.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
				{
					return l.Substring(4);
				}
			}
			return null;
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			if (FavoritesSelectionChange != null)
			{
				FavoritesSelectionChange(this, EventArgs.Empty);
			}
		}
	}
}
