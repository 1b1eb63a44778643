/*
 * Keeps the favorites dropdown menu, the link toolbar and the favorites tree view in step with the
 * favorites folder on disk. Menu entries are found by their Path. Tree folder nodes are tagged
 * with their path plus a trailing backslash, so callers of SearchNode append one. GetIconIndex
 * shares an icon cache with the item and node builders: the image list and the ImageInfo key list.
 * The rest loads menus and Opera-style key bindings from XML, reads and sets the offline and
 * user-stylesheet states, and handles the history, new-tab and filter button dropdowns.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using callaLio;
namespace fub
{

	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// お気に入りメニュー等のアイコンの位置を求める
		/// </summary>
		/// <remarks>
		/// imagelistが0:フォルダ,1:URL,2:unknown,3以上でアイコンなので3を足したインデックスを戻しています。
		/// -1ならアイコンが見つかりませんでした。
		/// </remarks>
		/// <param name="path">ファイルパス</param>
		/// <param name="checkOnly">存在チェックのみ true/false</param>
		/// <returns>-1以上…アイコンのインデックス -1…なし(同じ拡張子でexe,lnkではない) checkOnlyがfalseならアイコンの追加。</returns>
		private int GetIconIndex(string path, bool checkOnly)
		{
			// Files with the .lnk and .exe extensions are cached under their full path, so each
			// gets its own entry. Every other file shares one cache entry per lowercased
			// extension.
			string ext = Path.GetExtension(path).ToLower();
			int index = -1;
			if (".lnk" == ext || ".exe" == ext)
			{
				ext = path;
			}

			// ImageInfo[i] describes image i + 3, because the first three images are fixed. A
			// match at i = 0 therefore returns 3.
			for (int i = 0; i < _FavoritesBar.ImageInfo.Count; ++i)
			{
				if (ext == _FavoritesBar.ImageInfo[i].ToString())
				{
					index = i + 3;
					break;
				}
			}
			// A new icon's index is Images.Count - 1. This equals ImageInfo.Count - 1 + 3 only
			// while the image list holds the three fixed images plus one per ImageInfo entry. For
			// example, with 2 cached entries, adding one gives Count 6 and index 5.
			if (!checkOnly && index < 0)
			{
				Image image = null;
				// The icon is disposed as soon as it has been converted, and the bitmap from
				// ToBitmap is kept in the image list.
				using (Icon ico = Common.GetIcon(path))
				{
					image = ico.ToBitmap();
				}
				if (image != null)
				{
					_FavoritesBar.ilFavorites.Images.Add(image);
					_FavoritesBar.ImageInfo.Add(ext);
					index = _FavoritesBar.ilFavorites.Images.Count - 1;
				}
			}
			// With checkOnly set and no cache hit, this stays -1 and nothing is added.
			return index;
		}

		/// <summary>
		/// パスからメニューアイテムを作成
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="caption">表示キャプション</param>
		/// <param name="path">リンク先</param>
		/// <param name="isDir">フォルダか</param>
		/// <returns>メニュー項目</returns>
		private CommandBarItem CreateFavoritesItem(string name, string caption, string path, bool isDir, bool isLinkBar)
		{
			// A null name yields a null item, and callers skip null items.
			if (name == null)
			{
				return null;
			}
			string title;
			// A MenuName caption, when given, replaces the file name as the displayed text.
			if (caption == null)
			{
				title = name;
			}
			else
			{
				title = caption;
			}

			CommandBarItem item = null;
			// On the link bar a folder is a DropDown item with no click handler. In the menu it
			// gets a Select handler instead.
			if (isDir)
			{
				item = new CommandBarItem(title, null);
				item.Path = path;
				if (isLinkBar)
				{
					if (Config.Instance.FavoritesOption.DisplayLinkBarIcon)
					{
						item.Image = icons.Folder;
					}
					item.Style = CommandBarItemStyle.DropDown;
				}
				else
				{
					if (Config.Instance.FavoritesOption.DisplayIcon)
					{
						item.Image = icons.Folder;
					}
					item.Select += new EventHandler(mnFavoritesItem_Select);
				}
			}
			else
			{
				// This is a case-sensitive test, so ".URL" files fall through to the icon lookup
				// branch.
				if (path.EndsWith(".url"))
				{
					item = new CommandBarItem(title, new EventHandler(mnFavoritesItem_Click));
					item.Path = path;
					if (isLinkBar)
					{
						if (Config.Instance.FavoritesOption.DisplayLinkBarIcon)
						{
							item.Image = icons.URL;
						}
					}
					else
					{
						if (Config.Instance.FavoritesOption.DisplayIcon)
						{
							item.Image = icons.URL;
						}
						item.Select += new EventHandler(mnFavoritesItem_Select);
					}
				}
				else
				{
					// Other files get an item only when an icon index is available. Otherwise item
					// stays null and the file is not shown in the menu.
					int image = this.GetIconIndex(path, false);
					if (0 <= image)
					{
						if (isLinkBar)
						{
							item = new CommandBarItem(title, new EventHandler(mnFavoritesItem_Click));
							item.Path = path;
							// DisplayIconOnly takes precedence: the text is cleared and only the
							// icon shows, whatever DisplayLinkBarIcon is set to.
							if (Config.Instance.FavoritesOption.DisplayIconOnly)
							{
								item.Text = "";
								item.Image = _FavoritesBar.ilFavorites.Images[image];
							}
							else if (Config.Instance.FavoritesOption.DisplayLinkBarIcon)
							{
								item.Image = _FavoritesBar.ilFavorites.Images[image];
							}
						}
						else
						{
							item = new CommandBarItem(title, new EventHandler(mnFavoritesItem_Click));
							item.Path = path;
							if (Config.Instance.FavoritesOption.DisplayIcon)
							{
								item.Image = _FavoritesBar.ilFavorites.Images[image];
							}
							item.Select += new EventHandler(mnFavoritesItem_Select);
						}
					}
				}
			}
			return item;
		}

		/// <summary>
		/// パスから TreeNode を作成
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="path">リンク先</param>
		/// <param name="isDir">フォルダか</param>
		/// <returns>生成した TreeNode</returns>
		private TreeNode CreateFavoritesNode(string name, string path, bool isDir)
		{
			if (name == null)
			{
				return null;
			}

			TreeNode node = null;
			if (isDir)
			{
				// The trailing backslash in the tag is what AddFavoritesItem and
				// ReloadFavoritesFolder match when they look up a folder node.
				node = new TreeNode(name, 0, 0);
				node.Tag = path + "\\";
			}
			else
			{
				if (path.EndsWith(".url"))
				{
					node = new TreeNode(name, 2, 2);
					string url = Common.GetUrlFromFile(path);
					// Long URLs are shortened for the tooltip. A 150-character URL becomes its
					// first 100 characters plus "...", while one of 103 or fewer is kept whole.
					if (url != null && 103 < url.Length)
					{
						url = url.Substring(0, 100) + "...";
					}
					node.ToolTipText = name + "\r\n" + url;
					node.Tag = path;
				}
				else
				{
					// This looks up the file's icon through GetIconIndex, adding it when it is not
					// cached yet.
					int image = this.GetIconIndex(path, false);
					node = new TreeNode(name, image, image);
					node.Tag = path;
				}
			}
			return node;
		}

		/// <summary>
		/// Inserts entries from one folder that are missing from the favorites menu and tree,
		/// keeping entries already present.
		/// </summary>
		private void AddFavoritesItem(string folderPath)
		{
			// The second argument is the path relative to the favorites root. For the root
			// "C:\Fav" and the folder "C:\Fav\News", it is "\News".
			CFavoritesOrder fo = new CFavoritesOrder(folderPath, folderPath.Substring(favoritesFolder.Length), Config.Instance.FavoritesOption.UseOrder, Config.Instance.FavoritesOption.AutoMnemonic);
			CFavoritesOrder.FavoritesOrder[] orders = fo.ReadFavorites(linksFolder, linksFolderName);
			if (orders == null)
				return;

			CommandBarItem parent = null;
			CommandBarItem parentLink = null;
			CommandBarItem item = null;
			TreeNode parentNode = null;

			// Root entries go directly under btnFavorites and at the top of the tree, with
			// parentNode left null. A subfolder must already have both a menu item and a tree
			// node, or nothing is added.
			if (folderPath == favoritesFolder)
			{
				parent = btnFavorites;
			}
			else
			{
				// Subfolders of the links folder are also mirrored into the matching link bar
				// dropdown.
				if (folderPath.StartsWith(this.linksFolder))
				{
					parentLink = SearchMenuItem(tbLink.Items, folderPath);
				}
				parent = SearchMenuItem(btnFavorites.Items, folderPath);
				parentNode = SearchNode(_FavoritesBar.tvFavorites.Nodes, folderPath + "\\");
				if (parent == null || parentNode == null)
				{
					return;
				}
			}
			for (int i = 0; i < orders.Length; i++)
			{
				bool find = false;
				int offset = 0;
				item = null;
				// When no match is found, this scans the whole list and counts every entry without
				// a Path, plus the open-all entry, in offset. For example, an open-all entry and a
				// separator give offset 2, so order 0 is inserted at position 2.
				for (int j = 0; j < parent.Items.Count; j++)
				{
					if (null == parent.Items[j].Path || "フォルダ配下を全て開く" == parent.Items[j].Text)
					{
						++offset;
					}
					else if (parent.Items[j].Path == orders[i].Path)
					{
						find = true;
						break;
					}
				}

				if (!find)
				{
					item = CreateFavoritesItem(orders[i].Name, orders[i].MenuName, orders[i].Path, orders[i].isDir, false);
					if (item != null)
					{
						// The same item object is inserted into both the menu and the link bar
						// dropdown.
						parent.Items.Insert(offset + i, item);
						if (parentLink != null)
						{
							parentLink.Items.Insert(offset + i, item);
						}
						else if (folderPath == this.linksFolder)
						{
							item = CreateFavoritesItem(orders[i].Name, orders[i].MenuName, orders[i].Path, orders[i].isDir, true);
							this.tbLink.Items.Insert(i, item);
						}
					}

					// The tree node is added even when no menu item could be built, and it is
					// inserted at i with no offset.
					TreeNode node = CreateFavoritesNode(orders[i].Name, orders[i].Path, orders[i].isDir);
					if (node != null)
					{
						if (parentNode == null)
						{
							_FavoritesBar.tvFavorites.Nodes.Insert(i, node);
						}
						else
						{
							parentNode.Nodes.Insert(i, node);
						}
					}
				}
			}
		}

		private void RemoveFavoritesItem(string path)
		{
			// Removes the first entry with this Path from the favorites menu and from the link
			// bar; the tree view is not changed here.
			this.RemoveMenuItem(this.btnFavorites.Items, path);
			if (Path.GetDirectoryName(path) != this.linksFolder)
			{
				this.RemoveMenuItem(this.tbLink.Items, path);
			}
			else
			{
				this.RemoveMenuItem(this.tbLink.Items, path);
			}
		}

		private void RenameFavoritesItem(string pathinfo)
		{
			// The expected format is "old>new", for example "C:\Fav\a.url>C:\Fav\b.url". Any other
			// number of parts is ignored.
			string[] paths = pathinfo.Split(new char[] { '>' });
			if (2 != paths.Length)
			{
				return;
			}
			// This is the old path's parent folder. The old path must contain a backslash, since
			// LastIndexOf returning -1 would make Substring throw.
			string folder = paths[0].Substring(0, paths[0].LastIndexOf('\\'));
			CommandBarItem item = SearchMenuItem(btnFavorites.Items, paths[0]);
			if (item != null)
			{
				item.Path = paths[1];
				RenameChildPaths(item.Items, paths[0], paths[1]);
				string text = Path.GetFileName(item.Path);
				// Both extensions are four characters, so the length of ".url" strips either one;
				// "b.lnk" becomes "b".
				if (text.ToLower().EndsWith(".url") || text.ToLower().EndsWith(".lnk"))
				{
					text = text.Substring(0, text.Length - ".url".Length);
				}
				item.Text = text;
			}
			// Direct children of the links folder are top-level link bar items, so only that level
			// is scanned. Deeper entries are found by the recursive search below.
			if (folder == this.linksFolder)
			{
				for (int i = 0; i < tbLink.Items.Count; i++)
				{
					if (tbLink.Items[i].Path == paths[0])
					{
						item = tbLink.Items[i];
						item.Path = paths[1];
						RenameChildPaths(item.Items, paths[0], paths[1]);
						string text = Path.GetFileName(item.Path);
						if (text.ToLower().EndsWith(".url") || text.ToLower().EndsWith(".lnk"))
						{
							text = text.Substring(0, text.Length - ".url".Length);
						}
						item.Text = text;
						break;
					}
				}
			}
			else if (folder.StartsWith(this.linksFolder))
			{
				item = SearchMenuItem(tbLink.Items, paths[0]);
				if (item != null)
				{
					item.Path = paths[1];
					string text = Path.GetFileName(item.Path);
					if (text.ToLower().EndsWith(".url") || text.ToLower().EndsWith(".lnk"))
					{
						text = text.Substring(0, text.Length - ".url".Length);
					}
					item.Text = text;
				}
			}
		}

		/// <summary>
		/// Moves the items under a renamed folder, at any depth, from its old path to its new one.
		/// </summary>
		private void RenameChildPaths(CommandBarItemCollection items, string oldFolder, string newFolder)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Adding the backslash keeps "C:\Fav\News2\x.url" from matching the old folder
				// "C:\Fav\News". With old "C:\Fav\A" and new "C:\Fav\B", "C:\Fav\A\x.url" becomes
				// "C:\Fav\B\x.url".
				if (items[i].Path != null && items[i].Path.StartsWith(oldFolder + "\\"))
				{
					items[i].Path = newFolder + items[i].Path.Substring(oldFolder.Length);
				}
				// Every item is recursed into whether or not it matched, so deeper descendants are
				// updated as well.
				RenameChildPaths(items[i].Items, oldFolder, newFolder);
			}
		}

		private void ReloadFavoritesFolder(string path)
		{
			// The root is rebuilt completely. Any other folder only has its own children cleared
			// and loaded again.
			if (path == favoritesFolder)
			{
				ReloadFavorites();
			}
			else
			{
				CommandBarItem item = SearchMenuItem(btnFavorites.Items, path);
				CommandBarItem itemLink = null;
				// The link bar copy is refreshed only while the link bar menu item is checked.
				if (mnLinkBar.Checked)
				{
					itemLink = SearchMenuItem(tbLink.Items, path);
				}
				TreeNode node = SearchNode(_FavoritesBar.tvFavorites.Nodes, path + "\\");
				// The refresh is abandoned unless both the menu item and the tree node exist. In
				// that case nothing is cleared.
				if (item == null || node == null)
				{
					return;
				}
				item.Items.Clear();
				if (itemLink != null)
				{
					itemLink.Items.Clear();
				}
				node.Nodes.Clear();
				LoadFavorites(path, item, itemLink, node.Nodes, mnLinkBar.Checked);
			}
		}

		private CommandBarItem SearchMenuItem(CommandBarItemCollection items, string path)
		{
			// A depth-first search that returns the first item whose Path matches.
			for (int i = 0; i < items.Count; i++)
			{
				// The open-all entry is skipped, so it is never returned and its children are not
				// searched.
				if (items[i].Text == "フォルダ配下を全て開く")
				{
					continue;
				}
				if (items[i].Path == path)
				{
					return items[i];
				}
				if (0 < items[i].Items.Count)
				{
					CommandBarItem resItem = SearchMenuItem(items[i].Items, path);
					if (resItem != null)
					{
						return resItem;
					}
				}
			}
			return null;
		}

		private TreeNode SearchNode(TreeNodeCollection nodes, string path)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				// Every node must carry a non-null Tag. Folder tags end in a backslash, so folder
				// lookups must pass path + "\\".
				if (nodes[i].Tag.ToString() == path)
				{
					return nodes[i];
				}
				if (0 < nodes[i].Nodes.Count)
				{
					TreeNode resNode = SearchNode(nodes[i].Nodes, path);
					if (resNode != null)
					{
						return resNode;
					}
				}
			}
			return null;
		}

		private bool RemoveMenuItem(CommandBarItemCollection items, string path)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Entries without a Path are skipped together with their children. Only entries
				// that have a Path are searched recursively.
				if (items[i].Path == null || items[i].Text == "フォルダ配下を全て開く")
				{
					continue;
				}
				if (items[i].Path == path)
				{
					// Only the first match is removed, and returning true stops the search at
					// every level.
					items.RemoveAt(i);
					return true;
				}
				if (0 < items[i].Items.Count && RemoveMenuItem(items[i].Items, path))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// menu.xmlよりメニューの読み込み
		/// </summary>
		private void LoadMenu(CommandBarItem cmdParent)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				// The user's menu.xml in the config folder wins; otherwise menu.default from the
				// application folder is used.
				if (File.Exists(Config.Instance.ConfigFilePath + "\\menu.xml"))
				{
					doc.Load(Config.Instance.ConfigFilePath + "\\menu.xml");
				}
				else
				{
					doc.Load(Application.StartupPath + "\\menu.default");
				}
			}
			catch (Exception ex)
			{
				// The warning is shown and the exception is thrown again, so the caller still sees
				// the load failure.
				MessageBox.Show(this, "メニュー定義ファイルがブチ壊れてます\r\n" + ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				throw ex;
			}
			XmlNodeList nodes = doc.DocumentElement.ChildNodes;
			CommandBarItem[] items = null;
			if (0 < nodes.Count)
			{
				items = new CommandBarItem[nodes.Count];
				for (int i = 0; i < nodes.Count; i++)
				{
					// A null result from LoadMenuItem, such as for a child with no attribute
					// collection, is not added.
					items[i] = LoadMenuItem(nodes[i]);
					if (items[i] != null)
					{
						cmdParent.Items.Add(items[i]);
					}
				}
			}
		}

		/// <summary>
		/// XMLエレメントからメニューアイテムを作成
		/// </summary>
		/// <param name="xmlelement">xmlエレメント</param>
		/// <returns>メニューアイテム</returns>
		private CommandBarItem LoadMenuItem(XmlNode xmlelement)
		{
			if (xmlelement == null)
			{
				return null;
			}
			// Non-element children such as comments have no attribute collection and produce no
			// item.
			if (xmlelement.Attributes == null)
			{
				return null;
			}
			XmlAttribute attr;

			string itemtext = "";
			string itemshortcut = "";
			string itemtag = "";
			string itemfile = "";
			bool itemconfirm = false;

			attr = xmlelement.Attributes["Text"];
			if (attr != null)
			{
				itemtext = attr.InnerText;
			}
			attr = xmlelement.Attributes["Shortcut"];
			if (attr != null)
			{
				itemshortcut = attr.InnerText;
			}
			attr = xmlelement.Attributes["Tag"];
			if (attr != null)
			{
				itemtag = attr.InnerText;
			}
			attr = xmlelement.Attributes["Confirm"];
			if (attr != null)
			{
				// The Confirm value is compared case-insensitively, so only a value spelling
				// "true" counts. A missing attribute means false.
				itemconfirm = ("true" == attr.InnerText.ToLower());
			}
			attr = xmlelement.Attributes["File"];
			if (attr != null)
			{
				itemfile = attr.InnerText;
			}

			Keys[] shortcut = new Keys[] { Keys.None };
			string[] strkeys;
			int j;

			if (itemshortcut != "")
			{
				// Several shortcuts are separated by '|'; "Ctrl+T|F5" gives two keys.
				strkeys = itemshortcut.Split(new char[] { '|' });
				shortcut = new Keys[strkeys.Length];
				TypeConverter cnv = TypeDescriptor.GetConverter(typeof(Keys));
				for (j = 0; j < strkeys.Length; j++)
				{
					try
					{
						// A part that fails to convert leaves Keys.None (0) in its slot, and the
						// remaining parts are still processed.
						shortcut[j] = (Keys)cnv.ConvertFromString(strkeys[j]);
					}
					catch
					{
						// invalid shortcut.
					}
				}
			}

			CommandBarItem item;
			// A "-" text becomes a separator; tag handling and child elements are skipped for it.
			if ("-" == itemtext)
			{
				item = new CommandBarItem(CommandBarItemStyle.Separator);
			}
			else
			{
				item = new CommandBarItem(itemtext, new EventHandler(MenuItem_Click), shortcut, itemtag, itemfile, itemconfirm);
				// Items with these tags are stored in fields so other code can reach them later.
				// Some tags also set the item's initial checked state.
				switch (itemtag)
				{
					case "Offline":
						mnOffline = item;
						break;
					case "FontSize":
						mnFontSize = item;
						{
							CommandBarItem[] fonts = new CommandBarItem[]{
                                      new CommandBarItem("最大(&G)",new EventHandler(MenuItem_Click),Keys.None,"FontSize4",""),
                                      new CommandBarItem("大(&L)",new EventHandler(MenuItem_Click),Keys.None,"FontSize3",""),
                                      new CommandBarItem("中(&M)",new EventHandler(MenuItem_Click),Keys.None,"FontSize2",""),
                                      new CommandBarItem("小(&S)",new EventHandler(MenuItem_Click),Keys.None,"FontSize1",""),
                                      new CommandBarItem("最小(&A)",new EventHandler(MenuItem_Click),Keys.None,"FontSize0","") };
							// The same five item objects are added both to the menu and to the
							// font size button.
							mnFontSize.Items.AddRange(fonts);
							if (btnFontSize != null)
							{
								btnFontSize.Items.Clear();
								btnFontSize.Items.AddRange(fonts);
							}
						}
						break;
					case "UserCSS":
						mnUserCSS = item;
						break;
					case "StatusBar":
						mnStatusBar = item;
						break;
					case "AddressBar":
						mnAddressBar = item;
						mnAddressBar.Checked = true;
						break;
					case "LinkBar":
						mnLinkBar = item;
						mnLinkBar.Checked = true;
						break;
					case "FilterBar":
						mnFilterBar = item;
						mnFilterBar.Checked = true;
						break;
					case "GoButton":
						mnGoButton = item;
						break;
					case "ExplorerBar":
						mnExplorerBar = item;
						break;
					case "OperaKeyMode":
						mnOperaKeyMode = item;
						mnOperaKeyMode.Checked = Config.Instance.GeneralOption.UseOperaKey;
						break;
					case "CaretMode":
						mnCaretMode = item;
						// The caret mode panel is shown or hidden to match the configured state.
						pnlCaretMode.Visible = mnCaretMode.Checked = Config.Instance.GeneralOption.UseCaretMode;
						break;
					case "WebSearch":
						mnWebSearch = item;
						break;
				}
				XmlNodeList nodes = xmlelement.ChildNodes;
				CommandBarItem[] items = null;
				if (0 < nodes.Count)
				{
					items = new CommandBarItem[nodes.Count];
					for (int i = 0; i < nodes.Count; i++)
					{
						items[i] = LoadMenuItem(nodes[i]);
						if (items[i] != null)
						{
							item.Items.Add(items[i]);

							// After the child whose Name is "GoButton", one checked visibility
							// toggle is appended for each toolbar plugin. A plugin with an empty
							// Name takes its ID as its Name.
							if ("GoButton" == items[i].Name)
							{
								for (int p = 0; null != plugins && p < plugins.Length; ++p)
								{
									if (plugins[p].IsToolbar)
									{
										if (Common.IsNull(plugins[p].Name))
										{
											plugins[p].Name = plugins[p].ID;
										}
										CommandBarItem pitem = new CommandBarItem(plugins[p].Name, new EventHandler(MenuItem_Click), Keys.None, "PluginVisible", plugins[p].ID);
										pitem.Checked = true;
										plugins[p].VisibleMenu = pitem;
										item.Items.Add(pitem);
									}
								}
							}
							else if ("Option" == items[i].Name && null != mouseHookPlugin)
							{
								// The mouse hook plugin's settings entry is added after the
								// "Option" child, and only when the plugin reports that it has
								// settings.
								IMouseHookModule mhook = mouseHookPlugin.Plugin as IMouseHookModule;
								if (mhook.HasSetting())
								{
									if (Common.IsNull(mouseHookPlugin.Name))
									{
										mouseHookPlugin.Name = mouseHookPlugin.ID;
									}
									item.Items.Add(new CommandBarItem(mouseHookPlugin.Name + "の設定(&M)...", new EventHandler(MenuItem_Click), Keys.None, "MouseHookPluginSetting", null));
								}
							}
						}
					}
				}
			}
			return item;
		}

		/// <summary>
		/// オペラ風マウスジェスチャの読み込み
		/// </summary>
		private void LoadOperaKey()
		{
			// When the option is off, this returns early and the existing _operaKey array is left
			// unchanged.
			if (!Config.Instance.GeneralOption.UseOperaKey)
			{
				return;
			}
			string configfile = Config.Instance.ConfigFilePath + "\\operakey.xml";
			if (!File.Exists(configfile))
			{
				// If neither the user file nor the default file exists, or loading fails, the
				// method returns silently.
				configfile = Application.StartupPath + "\\operakey.default";
				if (!File.Exists(configfile))
				{
					return;
				}
			}
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(configfile);
			}
			catch
			{
				return;
			}
			XmlNodeList nodes = doc.DocumentElement.ChildNodes;
			// The array has exactly one entry per child node. Entries for nodes without attributes
			// or a Shortcut keep their default values.
			_operaKey = null;
			if (0 < nodes.Count)
			{
				TypeConverter cnv;
				int i;
				_operaKey = new OperaKeyItem[nodes.Count];
				cnv = TypeDescriptor.GetConverter(typeof(Keys));
				for (i = 0; i < nodes.Count; i++)
				{
					_operaKey[i] = new OperaKeyItem();
					if (nodes[i] != null && nodes[i].Attributes != null)
					{
						System.Xml.XmlAttribute node;
						node = nodes[i].Attributes["Shortcut"];
						if (node != null)
						{
							try
							{
								// A shortcut that fails to convert is logged and its entry keeps
								// its defaults, including Tag and SendKeys.
								_operaKey[i].Shortcut = (Keys)cnv.ConvertFromString(node.InnerText);
							}
							catch (Exception ex)
							{
								Console.WriteLine(ex.Message);
								continue;
							}
							node = nodes[i].Attributes["Tag"];
							if (node != null)
							{
								_operaKey[i].Tag = node.InnerText;
							}
							node = nodes[i].Attributes["SendKeys"];
							if (node != null)
							{
								_operaKey[i].SendKeys = node.InnerText;
							}
							// The entry tagged "MagicKey" sets the key that tbMain captures.
							if (string.Compare(_operaKey[i].Tag, "MagicKey") == 0)
							{
								tbMain.captureKey = _operaKey[i].Shortcut;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// オフライン閲覧モードの状態を反映する
		/// </summary>
		/// <param name="bOffline">オフライン閲覧モードか</param>
		private void SetOfflineState(bool bOffline)
		{
			Win32API.INTERNET_CONNECTED_INFO pBuffer;
			pBuffer = new Win32API.INTERNET_CONNECTED_INFO();
			// Offline mode sets the disconnected-by-user state and the forced-disconnect flag.
			// Online mode leaves dwFlags at 0.
			if (bOffline)
			{
				pBuffer.dwConnectedState = Win32API.INTERNET_STATE_DISCONNECTED_BY_USER;
				pBuffer.dwFlags = Win32API.ISO_FORCE_DISCONNECTED;
				if (mnOffline != null)
				{
					mnOffline.Checked = true;
				}
				if (btnOffline != null)
				{
					btnOffline.Checked = true;
				}
			}
			else
			{
				pBuffer.dwConnectedState = Win32API.INTERNET_STATE_CONNECTED;
				if (mnOffline != null)
				{
					mnOffline.Checked = false;
				}
				if (btnOffline != null)
				{
					btnOffline.Checked = false;
				}
			}

			pnlOffline.Visible = bOffline;

			int nLen = Marshal.SizeOf(typeof(Win32API.INTERNET_CONNECTED_INFO));
			// The handle 0 makes this a WinINet option for the whole process, not for one
			// connection. The UI has already been updated before this call.
			Win32API.InternetSetOption(0, Win32API.INTERNET_OPTION_CONNECTED_STATE, ref pBuffer, nLen);
		}

		private bool GetOfflineState()
		{
			int nQueryState = 0;
			int dwBufferLength = Marshal.SizeOf(typeof(Int32));

			//現在のオフライン閲覧モードかどうか取得
			Win32API.InternetQueryOption(0, Win32API.INTERNET_OPTION_CONNECTED_STATE, ref nQueryState, ref dwBufferLength);
			// This is a bit test on the queried state, and the menu, button and panel are updated
			// to match the result.
			if (Win32API.INTERNET_STATE_DISCONNECTED_BY_USER == (nQueryState & Win32API.INTERNET_STATE_DISCONNECTED_BY_USER))
			{
				if (mnOffline != null)
				{
					mnOffline.Checked = true;
				}
				if (btnOffline != null)
				{
					btnOffline.Checked = true;
				}
				pnlOffline.Visible = true;
				return true;
			}
			else
			{
				if (mnOffline != null)
				{
					mnOffline.Checked = false;
				}
				if (btnOffline != null)
				{
					btnOffline.Checked = false;
				}
				pnlOffline.Visible = false;
				return false;
			}
		}

		/// <summary>
		/// ユーザー定義スタイルシートの状態を反映する
		/// </summary>
		/// <param name="bCheck">ユーザー定義スタイルシートを適用か</param>
		private void SetUserCSS(bool bCheck)
		{
			int style = 0;
			if (bCheck)
			{
				style = 1;
				if (mnUserCSS != null)
				{
					mnUserCSS.Checked = true;
				}
				if (btnUserCSS != null)
				{
					btnUserCSS.Checked = true;
				}
			}
			else
			{
				if (mnUserCSS != null)
				{
					mnUserCSS.Checked = false;
				}
				if (btnUserCSS != null)
				{
					btnUserCSS.Checked = false;
				}
			}
			// The key is opened for writing. If it is missing, the method returns with the UI
			// updated but nothing written or broadcast.
			using (RegistryKey myKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Styles", true))
			{
				if (myKey == null)
				{
					return;
				}
				// An empty stylesheet path shows the warning and unchecks the menu item, but the
				// button is left as it is.
				if (Common.IsNull((string)myKey.GetValue("User Stylesheet", "")))
				{
					MessageBox.Show(this, "スタイルシートが指定されていません。\r\nインターネットオプションのユーザー補助から指定してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					if (mnUserCSS != null)
					{
						mnUserCSS.Checked = false;
					}
					return;
				}
				myKey.SetValue("Use My Stylesheet", style);
			}
			int res;
			// 2 = SMTO_ABORTIFHUNG
			Win32API.SendMessageTimeout(Win32API.HWND_BROADCAST, Win32API.WM_SETTINGCHANGE, 0, "windows", 2, 500, out res);
		}

		/// <summary>
		/// ユーザー定義スタイルシートの取得
		/// </summary>
		/// <returns>ユーザー定義スタイルシートならtrue</returns>
		private bool GetUserCSS()
		{
			bool isUserCSS = false;
			using (RegistryKey myKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Styles"))
			{
				if (myKey != null)
				{
					// A missing value defaults to 0. The cast expects a DWORD value, and only
					// exactly 1 counts as enabled.
					int val = (int)myKey.GetValue("Use My Stylesheet", 0);
					if (1 == val) { isUserCSS = true; };
				}
			}
			return isUserCSS;
		}
		#region Temporary history buttons menu clicked
		private void dropBack_Click(object sender, System.EventArgs e)
		{
			if (typeof(CommandBarItem).IsInstanceOfType(sender))
			{
				CommandBarItem item = sender as CommandBarItem;
				// Entry 0 of the dropdown goes back one page, and entry 2 goes back three.
				groupTab.ActiveTab.GoHistory((cmdbarMenu.Items.IndexOf(item) + 1) * -1);
			}
		}

		private void dropForward_Click(object sender, System.EventArgs e)
		{
			if (typeof(CommandBarItem).IsInstanceOfType(sender))
			{
				CommandBarItem item = sender as CommandBarItem;
				groupTab.ActiveTab.GoHistory(cmdbarMenu.Items.IndexOf(item) + 1);
			}
		}

		private void dropNew_Click(object sender, System.EventArgs e)
		{
			if (typeof(CommandBarItem).IsInstanceOfType(sender))
			{
				CommandBarItem item = sender as CommandBarItem;
				NewButtonMenuClick(cmdbarMenu.Items.IndexOf(item));
			}
		}

		private void NewButtonMenuClick(int index)
		{
			switch (index)
			{
				case 0: // open blank tab
					// Blank tab. Focus moves to the address bar only when the new tab is activated
					// and the bar is visible.
					groupTab.ActiveTabControl.InsertTab("about:blank", false, Config.Instance.TabOption.ActiveNewTab);
					if (Config.Instance.TabOption.ActiveNewTab && tbAddress.Visible)
					{
						tbAddress.SetFocus();
					}
					break;
				case 1: // copy tab
					groupTab.ActiveTabControl.CopyTab(Config.Instance.TabOption.ActiveNewTab);
					break;
				case 2: // paste tab
					IDataObject dataObject = Clipboard.GetDataObject();
					if (dataObject != null && dataObject.GetDataPresent(DataFormats.Text))
					{
						String url = (String)dataObject.GetData(DataFormats.Text);
						// Clipboard text is opened only if it is shorter than 10240 characters;
						// longer text is ignored.
						if (url.Length < 10240)
						{
							groupTab.ActiveTabControl.InsertTabs(url, false, Config.Instance.TabOption.ActiveNewTab);
						}
					}
					break;
				case 3: // open selected text
					groupTab.ActiveTabControl.OpenSelectedText();
					break;
				case 4: // open selected link
					groupTab.ActiveTabControl.OpenSelectedLink();
					break;
			}
		}
		#endregion
		#region temp filter
		/// <summary>
		/// フィルターボタンメニュークリック
		/// </summary>
		private void Filter_Click(object sender, System.EventArgs e)
		{
			// ただの左クリック
			if (typeof(CommandBarItem).IsInstanceOfType(sender))
			{
				CommandBarItem item = (CommandBarItem)sender;
				// Clicking the filter that is already selected does nothing.
				if (item.Checked)
				{
					return;
				}
				int index = tbFilter.Items.IndexOf(item);
				// ボタンの選択変更
				tbFilter.SelectedIndex = index;
				// フィルターを適用
				CurrentFilter.Filter = (FilterOption)item.Memo;
				// With SyncFilter on, the filter is applied to the active tab right away.
				// Otherwise only CurrentFilter changes.
				if (Config.Instance.FilterOption.SyncFilter)
				{
					groupTab.ActiveTab.FilterUpdate(CurrentFilter.Filter);
				}
			}
		}

		private void Filter_WheelClick(object sender, MouseEventArgs e)
		{
			// ここに来るのはホイールクリックの時だけです
			FilterOption filter = (FilterOption)tbFilter.Items[e.Delta].Memo;
			groupTab.ActiveTab.FilterUpdate(filter);
			groupTab.ActiveTabControl.ReloadTab();
		}

		private void FilterMenuClick(object sender, System.EventArgs e)
		{
			CommandBarItem item = sender as CommandBarItem;
			// The item's position in the dropdown is the index of the filter button whose
			// FilterOption is applied.
			FilterOption filter = (FilterOption)tbFilter.Items[cmdbarMenu.Items.IndexOf(item)].Memo;
			groupTab.ActiveTab.FilterUpdate(filter);
			groupTab.ActiveTabControl.ReloadTab();
		}

		/// <summary>
		/// フィルタボタンメニュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Filter_RightClick(object sender, MouseEventArgs e)
		{
			// 右クリックメニュー
			if (typeof(CommandBarItem).IsInstanceOfType(sender))
			{
				// The button index is kept in m_ContextIndex for filterMenu_Click, and the menu is
				// rebuilt on every right click.
				m_ContextIndex = e.Delta;
				cmnMain.MenuItems.Clear();
				MenuItem Menu;
				// アクティブタブに適用
				Menu = cmnMain.MenuItems.Add("アクティブタブに適用(&U)", new System.EventHandler(this.filterMenu_Click));

				// -
				cmnMain.MenuItems.Add("-");

				// 新規作成
				Menu = cmnMain.MenuItems.Add("新規作成(&N)", new System.EventHandler(this.filterMenu_Click));
				// Creating a new filter is disabled once there are six or more filter buttons.
				if (5 < tbFilter.Items.Count)
				{
					Menu.Enabled = false;
				}
				{
					// カスタマイズ
					Menu = cmnMain.MenuItems.Add("カスタマイズ(&C)...", new System.EventHandler(this.filterMenu_Click));
				}
				// -
				cmnMain.MenuItems.Add("-");

				// 移動 (ここから左に動かす = 上に動かす)
				Menu = cmnMain.MenuItems.Add("移動(&M)");
				{
					Menu.MenuItems.Add("左へ(&L)", new System.EventHandler(this.filterMenu_Click));
					Menu.MenuItems.Add("右へ(&R)", new System.EventHandler(this.filterMenu_Click));
				}
				// -
				cmnMain.MenuItems.Add("-");

				// 削除
				Menu = cmnMain.MenuItems.Add("削除(&D)", new System.EventHandler(this.filterMenu_Click));
				// Deleting is disabled when only one filter is left.
				if (tbFilter.Items.Count < 2)
				{
					Menu.Enabled = false;
				}

				cmnMain.Show(tbFilter, new Point(e.X, e.Y));
			}
		}
		#endregion
	}
}
